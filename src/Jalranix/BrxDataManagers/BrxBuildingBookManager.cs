/*
 * Acts as the single shared coordinator for the building book module. It registers and purges the
 * module's project resources, and builds data objects and algorithms by cloning cached prototypes.
 * It also runs a quantity calculation under a modal progress dialog. The calculation logs the
 * chosen options, drops cached element and level data when options that shape geometry change, and
 * stores the active calculation type in the shared context until the dialog closes;
 * computeHostQuantityIdParameter depends on that active type, so it only works inside that window.
 * The other methods gather element ids to isolate, build readable element names and map elements
 * to categories, while reset and Dispose clear or release the caches this instance owns.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxParameters;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;


namespace Jalranix.BrxDataManagers
{
  public partial class BrxBuildingBookManager : BrxIStandardManager, IDisposable
  {
    #region Attributes

    /// <summary>
    /// Created by instance() on the first call and then returned by every later call. Nothing in
    /// this file sets it back to null, so reset() clears the state of the one instance rather than
    /// replacing it.
    /// </summary>
    private static BrxBuildingBookManager mInstance = null;
    //! <summary>
    //! Must contain a clone pointer of the selected calculation type
    //! this to avoid modify it inside the dialog.
    //! </summary>
    protected BrxBuildingBookCalculationTypeData mCurrentEditedCalculationType = null;

    //! <summary>
    //! Manager that stores information about the current calculation,
    //! for performance optimization.
    //! </summary>
    protected readonly BrxBuildingBookCalculationContextData mCalculationContextData = new BrxBuildingBookCalculationContextData();

    //! <summary>
    //! Element corresponding to a material
    //! </summary>
    private BrxElementId noMaterialElement;



    /// <summary>
    /// Per-element cache exposed through CacheFamilyWallWrapData. reset() empties it and
    /// Dispose(bool) releases it; nothing in this file adds entries to it.
    /// </summary>
    private readonly BrxElementIdToObjectMap mCacheFamilyWallWrapData = new BrxElementIdToObjectMap();

    /// <summary>
    /// Per-element cache exposed through CacheFamilyProfileData, with the same lifetime as the wall
    /// wrap cache: emptied by reset() and released by Dispose(bool).
    /// </summary>
    private readonly BrxElementIdToObjectMap mCacheFamilyProfileData = new BrxElementIdToObjectMap();
    #endregion

    #region Methods
    /// <summary>
    /// Adds each resource this module keeps in a project to the given array. These are the three
    /// quantity-id families, the calculation type dictionary, the schedule parameter group and each
    /// parameter definition found from kBuildingBookFirst to kBuildingBookLast inclusive. Only a
    /// null array gives kInvalidInput; a missing group or definition is simply not added.
    /// </summary>
    public virtual ResultStatus registerProjectResourceHandler(BrxProjectResourceHandlerArray projectResourceHandlerArray)
    {
      if (projectResourceHandlerArray == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // Patterns and Types
      projectResourceHandlerArray.add(BrxBbiQuantityIdManager.instance().QuantityIdFamily);
      // Material element
      projectResourceHandlerArray.add(BrxBbiQuantityIdManager.instance().FinishMaterialFamily);
      // Symbol Tags (Measurement, Wall, Floor, Roof, ...)
      projectResourceHandlerArray.add(BrxBbiQuantityIdManager.instance().FinishSymbolFamily);

      // Calculation type dictionary
      BrxDictionaryData formatDictionnary = BrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE", false) as BrxDictionaryData;
      if (formatDictionnary != null)
      {
        // The culture is seeded with -1 cast to Culture and passed by ref; whatever isCreated
        // leaves in it is not read afterwards.
        Culture cultureCreated = (Culture)(-1);
        formatDictionnary.isCreated(true, ref cultureCreated);
      }
      projectResourceHandlerArray.add(formatDictionnary);

      // Parameters
      BrxParameterDefinitionShared parameterDefinition = null;
      BrxParameterDefinitionGroup pParameterDefinitionGroup = BrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kBuildingBookSchedule);
      if (pParameterDefinitionGroup != null)
      {
        projectResourceHandlerArray.add(pParameterDefinitionGroup);
      }
      // Walks the enum range by incrementing the value, so every integer between the two bounds is
      // requested, including any that has no definition.
      for (Parameters parameterID = Parameters.kBuildingBookFirst; parameterID <= Parameters.kBuildingBookLast; parameterID++)
      {
        BrxParametersManager.instance().getParameterDefinition(parameterID, ref parameterDefinition);
        if (parameterDefinition != null)
        {
          projectResourceHandlerArray.add(parameterDefinition);
        }
      }


      return ResultStatus.kOk;
    }

    // Purge the project resources
    public virtual ResultStatus purgeProjectResourceData(Modules module)
    {
      // Holds the result of the last lookup or purge in the loop, so an earlier failure is
      // overwritten by a later success. Modules other than kBuildingBookInternational return kOk
      // without purging anything.
      ResultStatus retValue = ResultStatus.kOk;

      if (module == Modules.kBuildingBookInternational)
      {
        // The three families are purged before the parameter definitions, and their purge results
        // are not checked.
        BrxBbiQuantityIdManager.instance().QuantityIdFamily.purgeProjectResource();

        BrxBbiQuantityIdManager.instance().FinishMaterialFamily.purgeProjectResource();

        BrxBbiQuantityIdManager.instance().FinishSymbolFamily.purgeProjectResource();

        BrxParameterDefinitionShared parameterDefinition = null;
        for (Parameters parameterID = Parameters.kBuildingBookFirst; parameterID <= Parameters.kBuildingBookLast; parameterID++)
        {
          retValue = BrxParametersManager.instance().getParameterDefinition(parameterID, ref parameterDefinition);
          if (parameterDefinition != null)
          {
            retValue = parameterDefinition.purgeProjectResource();
          }
        }
      }
      return retValue;
    }

    /// <summary>
    /// Reports kInvalidInput for every culture and flag value, so callers never get kOk from this
    /// manager.
    /// </summary>
    public virtual ResultStatus areProjectResourceCreated(bool bCheckForCurrentCulture, Culture culture)
    {
      return ResultStatus.kInvalidInput;
    }

    /*! <summary>
		This method creates the proper data object with the given data type.
		</summary>
		<remarks>
			<para>
		type: The data type
			</para>
			<para>
			pData : On exit, contains the created object.
			</para>
		</remarks>
		<returns>
		The ResultStatus.kOk if the Data was properly created.
		</returns> */
    public virtual ResultStatus createData(ref BrxIData data, DataType dataType)
    {
      // Looks up the prototype registered in the cache for this data type. An unknown type returns
      // kInvalidInput and leaves data untouched.
      BrxIData sourceData = BrxCacheManager.getObject(dataType) as BrxIData;
      if (sourceData == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // The prototype creates the new object itself, so the concrete class of data follows the
      // cached prototype's class.
      data = sourceData.createNew(NewDataType.kNewInstance) as BrxIData; // create new object as source creation type
      if (data == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Options data and quantity data need different field setup. Every type other than
      // kBbiOptionsData must produce a BrxQuantityData, or the call returns kInvalidInput with
      // data already pointing at the new, partly set up object.
      if (dataType == DataType.kBbiOptionsData)
      {
        BrxBuildingBookOptionsData options = data as BrxBuildingBookOptionsData;
        if (options == null)
        {
          return ResultStatus.kInvalidInput;
        }
        // Fields are always built for the international standard here, whatever standard is
        // current in the options.
        options.createFields((int)BuildingBookStandard.kInternational);
      }
      else
      {
        BrxQuantityData qty = data as BrxQuantityData;
        if (qty == null)
        {
          return ResultStatus.kInvalidInput;
        }
        qty.createFields(((int)BuildingBookStandard.kInternational));
        // The shared field definition group for this data type is attached only after the fields
        // exist.
        qty.FieldDefinitionGroupData = BrxFieldsManager.instance().getFieldDefinitionGroupByDataType(dataType);
      }

      // All the data instance creation is custom
      BrxCustomData customData = null;
      // The custom manager may attach custom data to the new object. Its return value and the
      // customData it produces are not used, and a missing custom manager does not count as an
      // error.
      BrxICustomManager customMgr = BrxBuildingBookInternationalizationManager.instance().CustomManager;
      if (customMgr != null)
      {
        customMgr.createData(data, ref customData, dataType);
      }
      return ResultStatus.kOk;
    }
    public virtual ResultStatus createAlgorithm(ref BrxAlgorithmStandard standardAlgorithm, int algorithmType)
    {
      // First create the standard algorithm
      standardAlgorithm = null;
      // Uses the same prototype scheme as createData. The algorithm type is looked up in the
      // algorithm cache and cloned, and the clone must be a BrxAlgorithmStandard; otherwise the
      // result is kNotFound with standardAlgorithm left null.
      BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
      if (cacheAlgorithmData == null) //Security Check
        return ResultStatus.kInvalidInput;

      BrxAlgorithm whAlgo = cacheAlgorithmData.getAlgorithm((AlgorithmType)algorithmType);
      if (whAlgo != null)
      {
        standardAlgorithm = whAlgo.createNew(NewDataType.kNewInstance) as BrxAlgorithmStandard;
      }
      if (standardAlgorithm == null)
      {
        return ResultStatus.kNotFound;
      }
      // Allow a renaming
      BrxAlgorithmCustom pCustomAlgorithm = null;
      // Lets the custom manager wrap or rename the new algorithm. Its result is ignored, and only
      // the standard algorithm is handed back to the caller.
      BrxICustomManager customMgr = BrxBuildingBookInternationalizationManager.instance().CustomManager;
      if (customMgr != null)
      {
        customMgr.createAlgorithm(standardAlgorithm, ref pCustomAlgorithm, algorithmType);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Returns null after a debug message. Elsewhere in this file the custom manager is taken from
    /// BrxBuildingBookInternationalizationManager.
    /// </summary>
    public virtual BrxICustomManager getWorkingCustomManager()
    {
      BrxUtil.dbgMessage("BrxBuildingBookManager::getWorkingCustomManager, don't use this method");
      return null;
    }
    /// <summary>
    /// The argument is ignored because this instance stores no working custom manager.
    /// </summary>
    public virtual void setWorkingCustomManager(BrxICustomManager mgr)
    {
    }

    /// <summary>
    /// Leaves previousModuleVersion as passed and always reports kOk.
    /// </summary>
    public virtual ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion)
    {
      // Nothing to do
      return ResultStatus.kOk;

    }

    public virtual ResultStatus registerDataManagers(WorkingElementDataContext context, BrxImportDataInstance importDataInstance)
    {
      // Registers nothing. The result only says whether an import instance was supplied, and
      // context is never read.
      ResultStatus retValue;

      if (importDataInstance != null)
        retValue = ResultStatus.kOk;
      else
        retValue = ResultStatus.kInvalidInput;

      return (retValue);
    }


    /*! <summary>
		Resets the manager.
		</summary> */
    public void reset()
    {
      // Reset the current calculation type
      mCurrentEditedCalculationType = null;

      // Do not reset the algorithm but the cached types.
      mCalculationContextData.reset();

      // Reset the no material element
      noMaterialElement = null;
      // The two family caches and the quantity id cache are emptied, so later lookups start from
      // empty caches instead of ids gathered before the reset.
      mCacheFamilyWallWrapData.clear();
      mCacheFamilyProfileData.clear();

      BrxBbiQuantityIdManager.instance().resetIdsCache();

    }

    /*! <summary>
    Get the XML file name used to manage the standards.
    </summary>
	  <returns>
	  The file name
	  </returns> */
    public string getXMLStandardsFile()
    {
      // The file name is appended by plain concatenation with no separator added, so the result is
      // a usable path only when the extended application path already ends with one. A null base
      // path yields null.
      string extendFolderPath = BrxUtilDb.getRevitExtendedApplicationPath();
      if (extendFolderPath == null)
        return null;
      else
        return extendFolderPath + "BuildingbookStandards.xml";
    }
    /*! <summary>
		Get the template files for the quantities.
		</summary>
		<remarks>
			<para>
			arr : On exit, contains the list of template files
			for the quantities.
			</para>
		</remarks>
		<returns>
		The ResultStatus.kOk if the template files were properly retrieved.
		</returns> */
    public ResultStatus getOutputTemplateFiles(BrxArray arr)
    {
      int i;
      BrxArray templateFilesList = null;

      if (arr == null)
        return ResultStatus.kInvalidInput;
      // The output array is emptied before any further check, so a missing output path returns
      // kInvalidInput with arr left empty.
      arr.removeAll();
      string excelTemplatePath = BrxOutputManager.instance().getOutputFullPath();

      if (excelTemplatePath == null)
        return ResultStatus.kInvalidInput;

      templateFilesList = new BrxArray();
      // Only the display name of each template is kept, and entries that are not BrxFileInfo are
      // skipped. The status of the template search is returned unchanged, even when it found
      // nothing.
      ResultStatus status = BrxUiManagerBase.instanceBase().getExcelTemplates(excelTemplatePath, ref templateFilesList);
      if (ResultStatus.kOk == status)
      {
        int iSize = templateFilesList.size();
        if (0 < iSize)
        {
          for (i = 0; i < iSize; i++)
          {
            BrxFileInfo fileInfo = templateFilesList.getAt(i) as BrxFileInfo;
            if (fileInfo != null)
              arr.add(fileInfo.DisplayName);
          }
        }
      }
      return status;
    }

    public ResultStatus computeBuildingBookCalculation(BrxBuildingBookCalculationTypeData typeData)
    {
      // Ends up holding the result of createAlgorithm; the kDeu option reads reach the caller only
      // when one of them fails and returns early.
      ResultStatus retValue;

      // Keep track of the old calculation type data in the calculation context
      using (BrxBuildingBookCalculationTypeData oldTypeData = new BrxBuildingBookCalculationTypeData())
      {
        // Without the module's resource manager there are no dialog strings, so the calculation
        // stops before anything is logged or any cache is touched.
        BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
        if (null == pResourceManager)
        {
          return (ResultStatus.kInvalidInput);
        }


        // These thresholds keep their zero or false defaults unless the current standard is kDeu.
        // In this method they are only written to the log.
        bool bIgnoreWallOpeningArea = false;
        double wallOpeningAreaMin = 0;
        double wallOpeningVolumeMin = 0;
        bool bIgnoreFloorOpeningArea = false;
        double floorOpeningAreaMin = 0;
        double floorOpeningVolumeMin = 0;
        // Start time for the elapsed-time summary that is written after the progress dialog
        // closes.
        DateTime startTimeStamp = DateTime.Now;
        BrxLogManager.instance().WriteLine("**************** START BBECalculation *****************");
        BrxLogManager.instance().WriteLine(BrxContext.currentContext().document().PathName);

        BuildingBookStandard standard = (BuildingBookStandard)BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard;
        BrxLogManager.instance().WriteLine("<Standard: " + BrxBuildingBookInternationalizationManager.instance().convertStandardToString((int)standard));

        if (standard == BuildingBookStandard.kDeu)
        {
          BrxBuildingBookOptionsData bbeData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByAreaEnabled, ref bIgnoreWallOpeningArea);
          if (retValue != ResultStatus.kOk)
            return retValue;
          BrxLogManager.instance().WriteLine("  Ignore wall openings by square measure: " + (bIgnoreWallOpeningArea));
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByAreaMaxValue, ref wallOpeningAreaMin);
          if (retValue != ResultStatus.kOk)
            return retValue;
          // The stored value is multiplied by 0.09290304, the square foot to square metre factor;
          // for example, a stored 10 is logged as 0.9290304.
          wallOpeningAreaMin = wallOpeningAreaMin * 0.0929030400;
          BrxLogManager.instance().WriteLine("  Wall openings min area: " + (wallOpeningAreaMin) + "m");
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByVolumeEnabled, ref bIgnoreWallOpeningArea);
          if (retValue != ResultStatus.kOk)
            return retValue;
          BrxLogManager.instance().WriteLine("  Ignore wall openings by solid measure: " + (bIgnoreWallOpeningArea));
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByVolumeMaxValue, ref wallOpeningAreaMin);
          if (retValue != ResultStatus.kOk)
            return retValue;
          // Volumes use 0.028316846592, the cubic foot to cubic metre factor; for example, a
          // stored 100 is logged as about 2.83.
          wallOpeningVolumeMin = wallOpeningAreaMin * 0.028316846592;
          BrxLogManager.instance().WriteLine("  Wall openings min volume: " + (wallOpeningVolumeMin));
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaEnabled, ref bIgnoreFloorOpeningArea);
          if (retValue != ResultStatus.kOk)
            return retValue;
          BrxLogManager.instance().WriteLine("  Ignore floor openings by square measure: " + (bIgnoreFloorOpeningArea));
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaMaxValue, ref wallOpeningAreaMin);
          if (retValue != ResultStatus.kOk)
            return retValue;
          floorOpeningAreaMin = wallOpeningAreaMin * 0.0929030400;
          BrxLogManager.instance().WriteLine("  Floor openings min area: " + (floorOpeningAreaMin) + "m");
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByVolumeEnabled, ref bIgnoreFloorOpeningArea);
          if (retValue != ResultStatus.kOk)
            return retValue;
          BrxLogManager.instance().WriteLine("  Ignore floor openings by solid measure: " + (bIgnoreFloorOpeningArea));
          retValue = bbeData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByVolumeMaxValue, ref wallOpeningAreaMin);
          if (retValue != ResultStatus.kOk)
            return retValue;
          floorOpeningVolumeMin = wallOpeningAreaMin * 0.028316846592;
          BrxLogManager.instance().WriteLine("  Floor openings min volume: " + (floorOpeningVolumeMin));
        }
        BrxLogManager.instance().WriteLine(">");

        BrxLogManager.instance().WriteLine("<Selection");
        BrxLogManager.instance().WriteLine("  Method: " + BrxUiConvertBuildingBook.selectionMethodToString(typeData.SelectionFilter.SelectionMethod));
        BrxLogManager.instance().WriteLine("  Level Filter: " + typeData.SelectionFilter.getSelectedLevelsAsString());
        BrxLogManager.instance().WriteLine("  Family Filter: " + typeData.SelectionFilter.getSelectedElementFamilyAndTypesAsString());
        BrxLogManager.instance().WriteLine(">");
        BrxLogManager.instance().WriteLine("<Range");
        BrxLogManager.instance().WriteLine("  Detail level: " + BrxUiConvertBuildingBook.detailLevelToString(typeData.DetailLevel));
        BrxLogManager.instance().WriteLine("  Considered height width: " + BrxUiConvertBuildingBook.consideredHeightWidthToString(typeData.ConsideredHeightWidth));
        bool bConsiderExistingParts = typeData.ConsiderExistingParts;
        BrxLogManager.instance().WriteLine("  Consider existing parts: " + (bConsiderExistingParts));
        bool bReverseDoorStop = typeData.ReverseDoorStop;
        BrxLogManager.instance().WriteLine("  Reverse doors stop left-rigth direction: " + (bReverseDoorStop));
        bool bConsiderWallWrap = typeData.ConsiderWallWrap;
        BrxLogManager.instance().WriteLine("  Consider wall wrap: " + (bConsiderWallWrap));
        bool bConsiderStructuralDeck = typeData.ConsiderStructuralDeck;
        BrxLogManager.instance().WriteLine("  Consider structural deck layers: " + (bConsiderStructuralDeck));
        BrxLogManager.instance().WriteLine(">");

        // Cached element data depends on the existing parts, detail level, wall wrap and
        // structural deck options, so a change in any of them from the previous run drops it. On
        // the first run there is no previous type, and every cache is kept.
        if (mCalculationContextData.OldCalculationType != null)
        {
          if (mCalculationContextData.OldCalculationType.ConsiderExistingParts != typeData.ConsiderExistingParts
            || mCalculationContextData.OldCalculationType.DetailLevel != typeData.DetailLevel
            || mCalculationContextData.OldCalculationType.ConsiderWallWrap != typeData.ConsiderWallWrap
            || mCalculationContextData.OldCalculationType.ConsiderStructuralDeck != typeData.ConsiderStructuralDeck)
          {
            // Clear the cache that we no longer need
            mCalculationContextData.clearElementCacheData(BrxBuildingBookCalculationContextData.ECacheDataType.kElement);
            mCalculationContextData.clearElementCacheData(BrxBuildingBookCalculationContextData.ECacheDataType.kWDOElement);

            // Also reset the levels cache when the detail level changed
            if (mCalculationContextData.OldCalculationType.DetailLevel != typeData.DetailLevel)
            {
              // The list returned by the context is cleared in place; a null list is left alone.
              List<BrxCacheLevelData> levelsCacheData = mCalculationContextData.getLevelsCacheData();
              if (levelsCacheData != null)
              {
                levelsCacheData.Clear();
              }

              // The body manager needs to be reset too
              BrxBodyManager.instance().reset();
            }
          }
        }
        // From here until the dialog returns, the context exposes typeData as the active
        // calculation, which computeHostQuantityIdParameter requires.
        mCalculationContextData.CurrentCalculationType = typeData;

        // Create the algorithm to use during the calculation
        BrxAlgorithmStandard standardAlgorithm = null;
        // If no algorithm can be created, the method returns with CurrentCalculationType still set
        // to typeData and the previous type not yet updated.
        retValue = createAlgorithm(ref standardAlgorithm, (int)AlgorithmType.kBbiBuildingBookCalculation);
        if (standardAlgorithm == null)
        {
          return ResultStatus.kInvalidInput;
        }

        // Keep a copy of the calculation type for the next calculation
        oldTypeData.copyFrom(typeData, -1);
        // The options are copied before the building data of typeData is reset, so the comparison
        // on the next run sees the options of this run.
        typeData.BuildingData.reset();
        mCalculationContextData.OldCalculationType = oldTypeData;

        // Initialize the progress dialog
        BrxUiProgressTaskDialog progressDialog = new BrxUiProgressTaskDialog(pResourceManager.getString("TaskDialog_Title_Progress_Calculation"),
               pResourceManager.getString("TaskDialog_Progress_Calculation"), "", standardAlgorithm);
        if (progressDialog == null)
        {
          return ResultStatus.kInvalidInput;
        }
        // Launch the calculation
        progressDialog.ShowDialog(null);
        // Reset before leaving the scope of this method
        // if an exception was thrown, this could lead to problems.
        mCalculationContextData.CurrentCalculationType.CalculationUpdated = true;
        // Clearing the active type closes the window in which computeHostQuantityIdParameter can
        // run. CalculationUpdated is set on the same object just before.
        mCalculationContextData.CurrentCalculationType = null;
        BrxLogManager.instance().WriteLine("**************** END BBECalculation *****************");
        // For example, a run of 3725 seconds logs "1 hours, 2 minutes, 5 seconds" and then "Total
        // seconds = 3725". The days part appears only once at least one full day has passed.
        TimeSpan dateDiff = DateTime.Now - startTimeStamp;
        string totalTimeStr = string.Empty;
        if (dateDiff.Days > 0)
        {
          totalTimeStr += dateDiff.Days + " days, ";
        }
        totalTimeStr += dateDiff.Hours + " hours, ";
        totalTimeStr += dateDiff.Minutes + " minutes, ";
        totalTimeStr += dateDiff.Seconds + " seconds";
        BrxLogManager.instance().WriteLine(totalTimeStr);
        BrxLogManager.instance().WriteLine("Total seconds = " + Math.Round(dateDiff.TotalSeconds));
      }

      return (retValue);
    }


    /// <summary>
    /// For each host recorded in the context map, takes the first id of the host's structured
    /// materials-and-finishes array and appends it to the sub-instance id array of each of the
    /// host's sub-components. Door and window sub-components also get the host's element id added
    /// to their host field. Returns kInvalidInput unless a calculation type is active; otherwise it
    /// returns the status of the last lookup made, so a failure on an early host can be hidden by
    /// later successes.
    /// </summary>
    public ResultStatus computeHostQuantityIdParameter()
    {
      using (BrxElementIdArray tmpElementIdArr = new BrxElementIdArray())
      {
        ResultStatus status;
        BrxQuantityElementBaseData hostQuantityIdData = null;
        BrxQuantityElementBaseData subComponentQuantityData = null;
        BrxIntArray subQuantityIdsParameterValue = null;
        BrxIntArray hostQuantityIdsParameterValue = null;
        BrxBuildingData buildingData;
        BrxElementIdArray amgrQuantityId = null;
        status = ResultStatus.kOk;

        // Reads the context through the singleton rather than through this; when the method is
        // called on the instance, both are the same object.
        BrxBuildingBookCalculationContextData currentContext = instance().mCalculationContextData;
        if (currentContext == null)
        {
          return ResultStatus.kInvalidInput;
        }
        BrxBuildingBookCalculationTypeData currentCalculationType = currentContext.CurrentCalculationType;
        if (currentCalculationType == null)
        {
          return ResultStatus.kInvalidInput;
        }
        BrxElementIdToElementIdArrayMap elementHostIdToSubComponentIdsMap = currentContext.ElementHostIdToSubComponentIdsMap;
        if (elementHostIdToSubComponentIdsMap == null)
        {
          return ResultStatus.kInvalidInput;
        }
        buildingData = currentCalculationType.BuildingData;
        if (buildingData == null)
        {
          return ResultStatus.kInvalidInput;
        }
        Element hostElement = null;
        // Hosts are visited by index. tmpElementIdArr is cleared before each getAt, so it holds
        // only the current host's sub-component ids.
        int numHostElements = elementHostIdToSubComponentIdsMap.Count;
        for (int i = 0; i < numHostElements; ++i)
        {
          tmpElementIdArr.clear();
          status = elementHostIdToSubComponentIdsMap.getAt(i, ref hostElement, tmpElementIdArr);
          if (hostElement != null)
          {
            // Retrieve the host quantity
            status = buildingData.getElementByElementID(hostElement.Id, ref hostQuantityIdData);
            if ((status == ResultStatus.kOk) && (hostQuantityIdData != null))
            {
              status = hostQuantityIdData.getGeneralFieldValue((int)BbiParameters.BbiQuantityStructuredIdMaterialsAndFinishes, ref hostQuantityIdsParameterValue);
              // Hosts without quantity data or with an empty id array are skipped, because only
              // the first id, at index 0, is passed down.
              if ((status == ResultStatus.kOk) && (hostQuantityIdsParameterValue != null) && (hostQuantityIdsParameterValue.Count != 0))
              {
                // Base status on the last component
                // Loop on the sub-components
                for (int i0 = 0, i1 = tmpElementIdArr.Size; i0 < i1; ++i0)
                {
                  ElementId subComponentId = tmpElementIdArr.getElementIdAt(i0);
                  if (subComponentId != null)
                  {
                    // Retrieve the sub-component quantity
                    status = buildingData.getElementByElementID(subComponentId, ref subComponentQuantityData);
                    if ((status == ResultStatus.kOk) && (subComponentQuantityData != null))
                    {
                      // Check if the element is an opening
                      Element element = Jalranix.BrxUtils.BrxCacheManager.instance().getElementById(subComponentId.IntegerValue);
                      // An opening sub-component is updated through every entry of
                      // buildingData.Openings whose element id matches, not through its own
                      // quantity data. When Openings is null, the element takes the regular branch
                      // below instead.
                      if (element != null && BrxUtil.isOpening(element) && buildingData.Openings != null)
                      {
                        // Than this is a window or a door that is registered as an opening
                        // we need to use the opening sub-instances
                        int subInstanceCount = buildingData.Openings.size();
                        for (int j = 0; j < subInstanceCount; ++j)
                        {
                          BrxWDOOpeningData openingSubInstance = buildingData.Openings.getAt(j) as BrxWDOOpeningData;
                          if ((openingSubInstance != null) && (openingSubInstance.ElementId.ElementId.IntegerValue == subComponentId.IntegerValue))
                          {
                            // Update the host quantity id array
                            status = openingSubInstance.getGeneralFieldValue((int)BbiParameters.BbiQuantityStructuredIdSubInstances, ref subQuantityIdsParameterValue);
                            if ((status == ResultStatus.kOk) && (subQuantityIdsParameterValue != null))
                            {
                              // For example, a host whose array starts with 12 appends 12 to each
                              // matching opening sub-instance; an opening listed under two hosts
                              // collects one id from each.
                              subQuantityIdsParameterValue.Add(hostQuantityIdsParameterValue[0]);
                            }
                          }
                        }
                      }
                      else
                      {
                        // Update the host quantity id array
                        status = subComponentQuantityData.getGeneralFieldValue((int)BbiParameters.BbiQuantityStructuredIdSubInstances, ref subQuantityIdsParameterValue);
                        if ((status == ResultStatus.kOk) && (subQuantityIdsParameterValue != null))
                        {
                          subQuantityIdsParameterValue.Add(hostQuantityIdsParameterValue[0]);

                          // Special control for amgr on doors and windows
                          if (subComponentQuantityData.GetType() == typeof(BrxWDODoorData))
                          {
                            (subComponentQuantityData as BrxWDODoorData).getFieldValueExt((int)BrxWDODoorData.EFields.kHost, ref amgrQuantityId);
                            amgrQuantityId.add(hostQuantityIdData.ElementId);
                          }
                          if (subComponentQuantityData.GetType() == typeof(BrxWDOWindowData))
                          {
                            (subComponentQuantityData as BrxWDOWindowData).getFieldValueExt((int)BrxWDOWindowData.EFields.kHost, ref amgrQuantityId);
                            amgrQuantityId.add(hostQuantityIdData.ElementId);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        return status;
      }
    }

    /// <summary>
    /// Adds the parts made from elemId to ids, skipping merged parts built from more than one
    /// original element; a merged part with a single original element is kept. An element without
    /// parts adds nothing and still returns kOk.
    /// </summary>
    public ResultStatus getAssociatedPartsForIsolate(ElementId elemId, BrxElementIdArray ids)
    {
      if (elemId == null)
        return ResultStatus.kInvalidInput;
      if (ids == null)
        return ResultStatus.kInvalidInput;

      if (PartUtils.HasAssociatedParts(BrxContext.currentContext().document(), elemId))
      {
        List<ElementId> partIds = new List<ElementId>(PartUtils.GetAssociatedParts(BrxContext.currentContext().document(), elemId, false, true));
        foreach (ElementId associatedPartId in partIds)
        {
          // Part
          Part part = BrxElementId.getElement(associatedPartId) as Part;
          if (part == null)
            continue;

          // Starts true and is narrowed only for merged parts. For example, a part merged from two
          // walls gives Size 2, the flag becomes false and the part is skipped.
          bool isMergedPart = true;
          // Check that there are more then one mixed object connected (if it's a mixed part)
          if (PartUtils.IsMergedPart(part))
          {
            using (BrxElementIdArray isMergedIds = new BrxElementIdArray())
            {
              BrxUtil.getPartOriginalElementIds(part, isMergedIds);
              isMergedPart = isMergedPart && (isMergedIds.Size <= 1);
            }
            if (!isMergedPart)
              continue;
          }

          ids.add(associatedPartId);
        }
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Appends to ids without clearing it and without removing duplicates; null entries in elements
    /// are skipped. Results of the helper calls are ignored, so this always returns kOk once the
    /// inputs are non-null.
    /// </summary>
    /// <summary>
    /// For a stacked wall, adds the walls it is made of and their parts; for a wall of a stacked
    /// wall, the stacked wall itself. Other elements add nothing.
    /// </summary>
    public ResultStatus getRelatedElementsForStackedWallForIsolate(ElementId elemId, BrxElementIdArray ids)
    {
      if (elemId == null)
        return ResultStatus.kInvalidInput;
      if (ids == null)
        return ResultStatus.kInvalidInput;

      Element element = BrxElementId.getElement(elemId);
      if (element == null)
        return ResultStatus.kNotFound;

      if (BrxUtil.isElementStackedWall(element))
      {
        ElementArray walls = new ElementArray();
        BrxCacheManager.instance().getStackedWallWalls(element, walls);
        // Each wall of the stack is added before its parts. Nothing is removed, so ids the caller
        // already holds can appear twice.
        foreach (Element wall in walls)
        {
          if (wall == null)
            continue;
          ids.add(wall.Id);
          getAssociatedPartsForIsolate(wall.Id, ids);
        }
      }
      else if (BrxUtil.isWall(element))
      {
        Element stackedWall = null;
        // Only a successful lookup that returns a non-null stacked wall adds an id; a plain wall
        // outside any stack adds nothing.
        if (BrxCacheManager.instance().getWallStackedWall(element, ref stackedWall) == ResultStatus.kOk && stackedWall != null)
          ids.add(stackedWall.Id);
      }
      return ResultStatus.kOk;
    }

    public ResultStatus getElementsForIsolate(BrxElementIdArray elements, BrxElementIdArray ids)
    {
      if (elements == null)
        return ResultStatus.kInvalidInput;
      if (ids == null)
        return ResultStatus.kInvalidInput;

      // Calculate element ids
      BrxBbiQuantityIdData qData = null;
      // For each non-null element, in order, adds the element, its parts, its stacked wall
      // relations, and then the quantity id element and tag found for it. Results of the helper
      // calls are ignored, and ids reached twice appear twice.
      for (int i = 0, iSize = elements.Size; i < iSize; i++)
      {
        Element currentElement = elements.getElementAt(i);
        if (currentElement != null)
        {
          // Host component
          ids.add(currentElement.Id);
          getAssociatedPartsForIsolate(currentElement.Id, ids);
          getRelatedElementsForStackedWallForIsolate(currentElement.Id, ids);

          // Symbol (Tag)
          if ((BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(currentElement.Id, ref qData) == ResultStatus.kOk)
             && (qData != null))
          {
            if (qData.ElementId != null)
              ids.add(qData.ElementId.ElementId);
            if (qData.TagElement != null)
              ids.add(qData.TagElement.Id);
          }
        }
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Builds "Category" plus the index, then joins the non-empty parts among parent
    /// family-and-type text, own family name and own type name with ": ". For example, category
    /// Doors, index 2, family Single and type 900 with no super component give "Doors2: Single:
    /// 900"; an index of 0 or below drops the number. A non-null useCategoryName replaces the
    /// looked-up category name.
    /// </summary>
    public ResultStatus formatElementName(Element elem, string useCategoryName, int index, ref string strElementName)
    {
      if (elem == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Retrieve the element category name of the base component
      string strCategoryName = (useCategoryName == null) ? BrxUiCmnStringResources.instance().getElementNameByCategory(elem) : useCategoryName;
      if (strCategoryName == null)
      {
        return ResultStatus.kInvalidInput;
      }
      string strFamilyName = string.Empty;
      BrxUiUtil.getElementFamilyName(elem, ref strFamilyName);
      string strTypeName = string.Empty;
      Element elementType = null;
      if (elem.GetTypeId() != null)
      {
        elementType = elem.Document.GetElement(elem.GetTypeId());
      }
      if (elementType != null)
      {
        strTypeName = elementType.Name;
      }

      Element elementSuper = null;
      // Only family instances have a super component. A nested instance then gets its parent's
      // category, family and type text placed before its own family and type.
      if (elem.GetType() == typeof(FamilyInstance) || elem.GetType().IsSubclassOf(typeof(FamilyInstance)))
      {
        FamilyInstance elementSubComponent = elem as FamilyInstance;
        if (elementSubComponent != null)
        {
          elementSuper = elementSubComponent.SuperComponent;
        }
      }
      string numberStr;
      if (index > 0)
      {
        numberStr = (index).ToString();
      }
      else
      {
        numberStr = "";
      }
      string parentFamilyAndTypeName = null;
      if (string.IsNullOrEmpty(strFamilyName))
      {
        if (elementSuper == null)
        {
          if (string.IsNullOrEmpty(strTypeName))
            strElementName = string.Format("{0}{1}", strCategoryName, numberStr);
          else
            strElementName = string.Format("{0}{1}: {2}", strCategoryName, numberStr, strTypeName);
        }
        else
        {
          parentFamilyAndTypeName = null;
          // The status of the parent lookup is not checked; an empty parent text falls back to the
          // form without it.
          formatElementFamilyAndTypeName(elementSuper, ref parentFamilyAndTypeName);
          if (string.IsNullOrEmpty(parentFamilyAndTypeName))
          {
            if (string.IsNullOrEmpty(strTypeName))
              strElementName = string.Format("{0}{1}", strCategoryName, numberStr);
            else
              strElementName = string.Format("{0}{1}: {2}", strCategoryName, numberStr, strTypeName);
          }
          else
          {
            if (string.IsNullOrEmpty(strTypeName))
              strElementName = string.Format("{0}{1}: {2}", strCategoryName, numberStr, parentFamilyAndTypeName);
            else
              strElementName = string.Format("{0}{1}: {2}: {3}", strCategoryName, numberStr, parentFamilyAndTypeName, strTypeName);
          }
        }
      }
      else
      {
        if (elementSuper == null)
        {
          if (string.IsNullOrEmpty(strTypeName))
            strElementName = string.Format("{0}{1}: {2}", strCategoryName, numberStr, strFamilyName);
          else
            strElementName = string.Format("{0}{1}: {2}: {3}", strCategoryName, numberStr, strFamilyName, strTypeName);
        }
        else
        {
          parentFamilyAndTypeName = null;
          formatElementFamilyAndTypeName(elementSuper, ref parentFamilyAndTypeName);
          if (string.IsNullOrEmpty(parentFamilyAndTypeName))
          {
            if (string.IsNullOrEmpty(strTypeName))
              strElementName = string.Format("{0}{1}: {2}", strCategoryName, numberStr, strFamilyName);
            else
              strElementName = string.Format("{0}{1}: {2}: {3}", strCategoryName, numberStr, strFamilyName, strTypeName);
          }
          else
          {
            if (string.IsNullOrEmpty(strTypeName))
              strElementName = string.Format("{0}{1}: {2}: {3}", strCategoryName, numberStr, parentFamilyAndTypeName, strFamilyName);
            else
              strElementName = string.Format("{0}{1}: {2}: {3}: {4}", strCategoryName, numberStr, parentFamilyAndTypeName, strFamilyName, strTypeName);
          }
        }
      }

      return ResultStatus.kOk;
    }
    /// <summary>
    /// Same as the full overload, with the category name looked up from the element.
    /// </summary>
    public ResultStatus formatElementName(Element elem, int index, ref string strElementName)
    {
      return formatElementName(elem, null, index, ref strElementName);
    }
    /// <summary>
    /// Builds "C: F" or "C: F: T" from the category, family and type names, with the type part left
    /// out when empty. The status of the family name lookup is returned, so the text can be set
    /// even when that status is not kOk.
    /// </summary>
    public ResultStatus formatElementFamilyAndTypeName(Element elem, ref string strFamAndTypeName)
    {
      if (elem == null)
      {
        return ResultStatus.kInvalidInput;
      }
      string strTypeName = string.Empty;
      // Retrieve the element category name of the base component
      string strCategoryName = BrxUiCmnStringResources.instance().getElementNameByCategory(elem);
      if (strCategoryName == null)
      {
        return ResultStatus.kInvalidInput;
      }
      string strFamilyName = string.Empty;
      ResultStatus familyRetValue = BrxUiUtil.getElementFamilyName(elem, ref strFamilyName);
      if (strFamilyName == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Element elementType = null;
      if (elem.GetTypeId() != null)
      {
        elementType = elem.Document.GetElement(elem.GetTypeId());
      }
      if (elementType != null)
      {
        strTypeName = elementType.Name;
      }

      if (string.IsNullOrEmpty(strTypeName))
        strFamAndTypeName = string.Format("{0}: {1}", strCategoryName, strFamilyName);
      else
        strFamAndTypeName = string.Format("{0}: {1}: {2}", strCategoryName, strFamilyName, strTypeName);

      return familyRetValue;
    }
    /// <summary>
    /// Runs its checks in a fixed order and returns the first match. Stacked and curtain walls are
    /// tested before the general wall test, which returns kFirst, and glazing roofs are split from
    /// basic roofs. Null or unmatched elements give kNone.
    /// </summary>
    public static EElementCategory getElementCategory(Element elem)
    {
      if (elem == null)
      {
        return EElementCategory.kNone;
      }
      if (BrxUtil.isElementStackedWall(elem))
      {
        return EElementCategory.kStackedWalls;
      }
      if (BrxUtil.isElementCurtainWall(elem))
      {
        return EElementCategory.kCurtainWalls;
      }
      if (BrxUtil.isWall(elem))
      {
        return EElementCategory.kFirst;
      }
      if (BrxUtil.isPart(elem))
      {
        return EElementCategory.kMultiElementParts;
      }
      if (BrxUtil.isWindow(elem))
      {
        return EElementCategory.kWindows;
      }
      if (BrxUtil.isDoor(elem))
      {
        return EElementCategory.kDoors;
      }
      if (BrxUtil.isOpening(elem))
      {
        return EElementCategory.kOpenings;
      }
      if (BrxUtil.isCurtainWallMullion(elem))
      {
        return EElementCategory.kCurtainMullions;
      }
      if (BrxUtil.isCurtainSystem(elem))
      {
        return EElementCategory.kCurtainSystems;
      }
      if (BrxUtil.isCurtainWallPanel(elem))
      {
        return EElementCategory.kCurtainPanels;
      }
      if (BrxUtil.isFloor(elem))
      {
        return EElementCategory.kFloors;
      }
      if (BrxUtil.isBeamSystem(elem))
      {
        return EElementCategory.kBeamSystems;
      }
      if (BrxUtil.isElementTruss(elem))
      {
        return EElementCategory.kTrusses;
      }
      if (BrxUtil.isStructuralFraming(elem))
      {
        return EElementCategory.kStructuralFramings;
      }
      if (BrxUtil.isColumn(elem))
      {
        return EElementCategory.kColumns;
      }
      if (BrxUtil.isStructuralColumn(elem))
      {
        return EElementCategory.kStructuralColumns;
      }
      if (BrxUtil.isElementStair(elem))
      {
        return EElementCategory.kStairs;
      }
      if (BrxUtil.isRoof(elem))
      {
        return (BrxUtil.isElementGlazingRoof(elem) ? EElementCategory.kRoofsGlazing : EElementCategory.kRoofsBasic);
      }
      if (BrxUtil.isIsolatedFoundation(elem))
      {
        return EElementCategory.kIsolatedFoundations;
      }
      if (BrxUtil.isStructuralFoundation(elem))
      {
        return EElementCategory.kFoundationSlabs;
      }
      if (BrxUtil.isElementRail(elem))
      {
        return EElementCategory.kRailings;
      }
      if (BrxUtil.isElementStairLanding(elem))
      {
        return EElementCategory.kStairsLandings;
      }
      if (BrxUtil.isElementStairRun(elem))
      {
        return EElementCategory.kStairsRuns;
      }
      if (BrxUtil.isElementStairSupport(elem))
      {
        return EElementCategory.kStairsSupports;
      }
      if (BrxUtil.isElementStairStringerCarriage(elem))
      {
        return EElementCategory.kStairsStringersCarriage;
      }
      if (BrxUtil.isElementRailingSupport(elem))
      {
        return EElementCategory.kRailingSupports;
      }
      // Elements whose category id equals this fixed value are grouped with roof soffits.
      if (elem.Category.Id.IntegerValue == -2001393)
      {
        return EElementCategory.kRoofsSoffit;
      }
      if (BrxUtil.isElementRamp(elem))
      {
        return EElementCategory.kRamps;
      }
      if (BrxUtil.isCeiling(elem))
      {
        // Basic ceilings count as compound ceilings; any other ceiling is grouped with roof
        // soffits.
        return (BrxUtil.isBasicCeiling(elem)) ? EElementCategory.kCeilingsCompound : EElementCategory.kRoofsSoffit;
      }
      return EElementCategory.kNone;
    }

    #endregion

    #region Properties

    //! <summary>
    //! Get/set the CalculationType data for the calculation type being edited
    //! </summary>
    public BrxBuildingBookCalculationTypeData CurrentEditedCalculationType
    {
      get { return mCurrentEditedCalculationType; }
      set { mCurrentEditedCalculationType = value; }
    }

    //! <summary>
    //! Get the calculation context manager instance
    //! </summary>
    public BrxBuildingBookCalculationContextData CalculationContextData
    {
      get { return mCalculationContextData; }
    }

    /// <summary>
    /// Returns the material used when an element has none, found by its localized name or created
    /// if absent. The id is cached and dropped again once its element no longer exists, so a
    /// deleted material is looked up or created anew on the next read.
    /// </summary>
    public Element NoMaterialElement
    {
      get
      {
        if (noMaterialElement != null)
        {
          if (noMaterialElement.getElement() == null)
          {
            noMaterialElement = null;
          }
        }
        if (noMaterialElement == null)
        {
          // Fallback name, used only when the module's resource manager is missing.
          string noMaterialStr = "Roombook Result";
          BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
          if (null != pResourceManager)
          {
            noMaterialStr = pResourceManager.getString("Str_Material_NotAvailable");
          }

          using (BrxElementIdArray idArray = new BrxElementIdArray())
          {
            BrxCacheManager.instance();
            BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Materials, true, false, idArray);
            // Names are compared with string.CompareTo, which uses the current culture, and the
            // first match is kept.
            foreach (Element elem in idArray)
            {
              if (elem.Name.CompareTo(noMaterialStr) == 0)
              {
                noMaterialElement = new BrxElementId(elem.Id);
                break;
              }
            }

            if (noMaterialElement == null)
            {
              // Material.Create changes the document, so Revit requires an open transaction
              // whenever this branch runs.
              noMaterialElement = new BrxElementId(Material.Create(BrxContext.currentContext().document(), noMaterialStr));
            }
          }
        }
        return noMaterialElement.getElement();
      }
    }

    public BrxElementIdToObjectMap CacheFamilyWallWrapData
    {
      get { return mCacheFamilyWallWrapData; }
    }

    public BrxElementIdToObjectMap CacheFamilyProfileData
    {
      get { return mCacheFamilyProfileData; }
    }
    #endregion

    #region Singleton

    /* <summary>
		Gets the instance of the BrxBuildingBookManager class.
		</summary> */
    public static BrxBuildingBookManager instance()
    {
      // Created on first use. Dispose does not clear this reference, so later calls return the
      // same, possibly disposed, object.
      if (mInstance == null)
      {
        mInstance = new BrxBuildingBookManager();
      }
      return mInstance;
    }


    // Implement IDisposable.
    // Do not make this method virtual.
    // A derived class should not be able to override this method.
    public void Dispose()
    {
      Dispose(true);
      // This object will be cleaned up by the Dispose method.
      // Take yourself off the Finalization queue
      // to prevent finalization code for this object
      // from executing a second time.
      GC.SuppressFinalize(this);
    }

    // Dispose(bool disposing) executes in two distinct scenarios.
    // If disposing equals true, the method has been called directly
    // or indirectly by a user's code. Managed and unmanaged resources
    // can be disposed.
    // If disposing equals false, the method has been called by the
    // runtime from inside the finalizer and you should not reference
    // other objects. Only unmanaged resources can be disposed.
    protected virtual void Dispose(bool disposing)
    {
      // The nested finally blocks make sure each of the three members gets its Dispose call even
      // when an earlier one throws. The order is profile cache, then wall wrap cache, then
      // calculation context.
      if (disposing)
      {
        // Free other state (managed objects).
        try
        {
          ((IDisposable)mCacheFamilyProfileData).Dispose();
        }
        finally
        {
          try
          {
            ((IDisposable)mCacheFamilyWallWrapData).Dispose();
          }
          finally
          {
            ((IDisposable)mCalculationContextData).Dispose();
          }
        }
      }
    }
    #endregion
  }

}
