/*
 * A singleton that ties the area-calculation module to the area standards identified by the
 * private constants 151, 152 and 153. setStandardAndCustomManager picks the standard manager, plus
 * DrxManagerDeu as custom manager for the two DIN ids, before handing over to the base class. The
 * convert methods map the ids to prefixes and UI strings and back. The other overrides run
 * module-wide sequences: resetting and re-initialising the project managers, rebuilding options
 * data while keeping previous settings, detecting a previous module version from the project
 * culture, and importing its data. Most steps reach other managers through their instance()
 * singletons and share the options object in mOptionsData.
 */
using System.Runtime.ExceptionServices;

using Autodesk.Revit.DB;

using Jalranix.DrxEnums;

using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxDataManagers.DrxDeu;

using Jalranix.DrxGeometry;

using Jalranix.DrxParameters;

using Jalranix.DrxUi;
using Jalranix.DrxUtils;


using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
  public class DrxAreaCalculationInternationalizationManager : DrxInternationalizationManager
  {

    /// <summary>
    /// Created lazily by instance() and then shared by every caller.
    /// </summary>
    private static DrxAreaCalculationInternationalizationManager mInstance = null;

    /// <summary>
    /// The kinds of standard data the standard manager creates (createData's dataType); the custom
    /// manager gets the same index for the country data it attaches (DrxDeuDataType).
    /// </summary>
    public enum DataIndexes
    {
      /// <summary>
      /// Values run from 0 to 5 in declaration order, so kCustomCommonData is 5.
      /// </summary>
      kAreaCalculationOptions = 0,
      kFloorData,
      kRoomCategoryData,
      kFloorAreaCFAData,
      kFloorAreaGFAData,
      kCustomCommonData
    }

    // area calculation standards
    private const int kStandardNRA         = 151;
    /// <summary>
    /// With kStandardNRA above, these are the only standard ids the methods here recognise. Any
    /// other value is logged as invalid or mapped to null or -1.
    /// </summary>
    private const int kStandardDIN         = 152;
    private const int kStandardDIN277_2016 = 153;


    //---------------- construction/destructor ----------------------------------

    //
    //
    /// <summary>Constructor of the DrxAreaCalculationInternationalizationManager  class.</summary>
    //
    //
    private DrxAreaCalculationInternationalizationManager()
    {
        // bConstructed stays false if any assignment throws. In that case the finally block
        // disposes the base part before the exception leaves the constructor.
        bool bConstructed = false;
        try
        {
            //
            // initialize members
            //
            mnModuleUID                    = 2; // area calculation module
            msModuleXMLStandardFileName    = "AreabookStandards.xml";
            mOptionsParameter              = Parameters.kParACIAreaCalculationOptions;

            bConstructed = true;
        }
        finally
        {
            if (!bConstructed)
                base.Dispose(true);
        }
    }

    //
    //
    /// <summary>Implementation of the destructor.</summary>
    //
    //
    #region Dispose()
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // The own cleanup runs first, and base.Dispose(true) sits in a finally block so it runs even
      // if _Dispose throws. The finalizer path calls base.Dispose(false) only.
      if (disposing)
      {
        try
        {
            _Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
    #endregion


    #region _Dispose()
    private void _Dispose()
    {
    }
    #endregion



    //---------------- methods --------------------------------------------------


    public override ResultStatus onCommandStarted()
    {
        try
        {
            // mbImportDataInCurrentCommand is read only after the base call. When an import
            // happened in this command, the last area-calculation types are checked, the room
            // selection of the last edited type is refreshed, and that type's area calculation is
            // recomputed.
            base.onCommandStarted();

            if (mbImportDataInCurrentCommand)
            {
                DrxRoomManager lRoomManager = DrxRoomManager.instance();
                lRoomManager.checkLastAreaCalculationTypes();

                DrxAreaCalculationType    lAreaCalculationType    = DrxAreaCalculationManager.instance().LastEditedAreaCalculationType;
                // With no last edited type, the method returns kInvalidInput before the options
                // sync below, and JustImportedProject stays unset.
                if (lAreaCalculationType == null)
                    return ResultStatus.kInvalidInput;

                lAreaCalculationType.Selection.updateRoomSelection();

                lRoomManager.computeAreaCalculation(lAreaCalculationType);


                lRoomManager.JustImportedProject = true;
            }


            // Reached on every call that does not exit early, so the level plan view data is
            // synchronised whether or not an import happened.
            DrxAreaCalculationOptionsData      lOptionsData            = mOptionsData as DrxAreaCalculationOptionsData;
            if (lOptionsData == null)
                return ResultStatus.kInvalidInput;

            // update view plan data (via UI)
            lOptionsData.LevelPlanViewData.synchronizeToProject(); 

            return ResultStatus.kOk;
        }
        finally
        {
        }
    }

    /// <summary>
    /// kStandardNRA uses only DrxAreaCalculationManager, while kStandardDIN and
    /// kStandardDIN277_2016 also set DrxManagerDeu as custom manager. An unknown value only logs a
    /// debug message and leaves both managers as they were, but still goes on to the base call.
    /// </summary>
    public override ResultStatus setStandardAndCustomManager(int value)
    {
        try
        {
            //
            // set standard manger and custom manager
            //
            if (kStandardNRA == value)

            {
                // set NRA areabook manager
                mStandardManager = DrxAreaCalculationManager.instance();
                mCustomManager = null;
            }
            else
            if (kStandardDIN == value)
            {
                // set DIN areabook manager
                mStandardManager = DrxAreaCalculationManager.instance();
                mCustomManager = DrxManagerDeu.instance();
            }
            else
            if (kStandardDIN277_2016 == value)
            {
                // set DIN_2016 areabook manager
                mStandardManager = DrxAreaCalculationManager.instance();
                mCustomManager = DrxManagerDeu.instance();
            }
            else
            {
                DrxUtil.dbgMessage("DrxAreaCalculationInternationalizationManager::setStandarAndCustomManager; invalid standard value!");
            }


            //
            // overwrite
            //
            ResultStatus eResultStatus  = base.setStandardAndCustomManager(value);


            //
            // set default data
            //
            PrilavelRoomData.setDefaultData(null);
            // Together with the call above, this sets the default data of these room and
            // floor-area classes to null after every switch. The base call's status is then
            // returned unchanged.
            DrxRoomCategoryData.setDefaultData(null); ;
            DrxFloorAreaCFAData.setDefaultData(null);
            DrxFloorAreaGFAData.setDefaultData(null);

            return eResultStatus;
        }
        finally
        {
        }
    }



    /// <summary>
    /// The two DIN ids get distinct prefixes; an unknown id returns null.
    /// </summary>
    public override string convertStandardToPrefixString(int value)
    {
        if (kStandardNRA == value)
            return "international";
        else
        if (kStandardDIN == value)
            return "din";
        else
        if (kStandardDIN277_2016 == value)
            return "din277-2016";
        else
            return null;
    }



    /// <summary>
    /// Returns the localised display name; convertStringToStandard reverses this mapping.
    /// </summary>
    public override string convertStandardToString(int value)
    {
        if (kStandardNRA == value)
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropInternational);
        else
        if (kStandardDIN == value)
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropDeu);
        else
        if (kStandardDIN277_2016 == value)
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropDeuDIN_277_2016);
        else
            return null;
    }

    /// <summary>
    /// The same mapping using the detailed resource strings; an unknown id returns null.
    /// </summary>
    public override string convertStandardToDetailedString(int value)
    {
        if (kStandardNRA == value)
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropInternationalDetailed);
        else
        if (kStandardDIN == value)
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropDeuDetailed);
        else
        if (kStandardDIN277_2016 == value)
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropDeuDIN_277_2016Detailed);
        else
            return null;
    }

    /// <summary>
    /// Compares against the same localised strings that convertStandardToString returns, using
    /// exact, case-sensitive equality. A detailed string or a name from another UI language
    /// therefore gives -1, as does null. For example, the kStandard_PropDeu string yields 152.
    /// </summary>
    public override int convertStringToStandard(string value)
    {
    
        if (null == value)
            return -1;

        if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropInternational))
            return kStandardNRA;
        else
        if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropDeu))
            return kStandardDIN;
        else
        if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kStandard_PropDeuDIN_277_2016))
            return kStandardDIN277_2016;
        else
            return -1;
    }


    /// <summary>
    /// Project resources for heights under roofs and for rooms are reset before the base switch.
    /// The base result is ignored and kOk is returned.
    /// </summary>
    public override ResultStatus resetStandardByProject(int standardNew)
    {
        // set default height under roofs
        DrxHeightUnderRoofRepManager.instance().resetProjectResource();

        // reset exiting default data
        DrxRoomManager.instance().resetProjectResource();


        // overwrite
        base.resetStandardByProject(standardNew);

        return ResultStatus.kOk;
    }
    
    /// <summary>
    /// Resets the project managers, finishing the full-geometry manager through done(), then
    /// re-initialises the room tag map, room groups and floors and rechecks the last
    /// area-calculation types. The room groups of the last calculated type, or of the last edited
    /// type if none was calculated, are cleared. kNotImplementedYet is returned on every path.
    /// </summary>
    public override  ResultStatus initProjectResourceHandlers()
    { 
        DrxRoomManager.instance().reset();
        DrxRoomGroupManager.instance().reset();
        DrxDissectionManager.instance().reset();
        DrxFloorManager.instance().reset();

        DrxHeightUnderRoofRepManager.instance().reset();

        DrxFullGeometryManager.instance().done();

        DrxViewsManager.instance().reset();

        DrxComputationHeightManager.instance().reset();

        DrxAreaCalculationManager.instance().reset();

        DrxOutputManager.instance().reset();

        DrxScheduleParametersManager.instance().reset();

        DrxRoomManager.instance().RoomTagMap.init();
        DrxRoomGroupManager.instance().init();
        DrxFloorManager.instance().init();
        DrxRoomManager.instance().checkLastAreaCalculationTypes();

        DrxAreaCalculationType    lAreaCalculationType    = DrxAreaCalculationManager.instance().LastCalculatedAreaCalculationType;
        if (lAreaCalculationType == null)
            lAreaCalculationType  = DrxAreaCalculationManager.instance().LastEditedAreaCalculationType;

        if (lAreaCalculationType != null)
            lAreaCalculationType.Selection.RoomGroups.Clear();

        return ResultStatus.kNotImplementedYet;
    }
    
    /// <summary>
    /// The current options are kept before the base call replaces mOptionsData, then copied into
    /// the new object with copy context 4. If there were no previous options, nothing is copied
    /// into the new object.
    /// </summary>
    public override ResultStatus createOptionsData(int standard)
    {
        //
        // Backup options data
        //
        DrxOptionsData lPreviousOptionsData = mOptionsData;

        //
        // overwrite
        //
        base.createOptionsData(standard);


        // 
        // use new options data and synchronize with old/previous options data
        // 
        DrxAreaCalculationOptionsData lOptionsData = mOptionsData as DrxAreaCalculationOptionsData;
        // If the new options are not DrxAreaCalculationOptionsData, nothing is copied or
        // synchronised, yet kOk is still returned.
        if (lOptionsData != null)
        {
            if (lPreviousOptionsData != null)
            {
                lOptionsData.copyFrom(lPreviousOptionsData, 4);
            }

               
            lOptionsData.LevelPlanViewData.synchronizeToProject(); // update view plan data (via UI)
        }

        return ResultStatus.kOk;
    }



    /// <summary>
    /// Looks only for a project culture stored for kAreaCalculationInternational. If one is read,
    /// previousModuleVersion is set, neutral maps to kStandardNRA and German to kStandardDIN; no
    /// culture maps to kStandardDIN277_2016. Every path after a successful read returns kNotSet,
    /// including the mapped cases, while kFail means getProjectCulture did not return kOk.
    /// </summary>
    public override ResultStatus detectPreviousVersion(ref Modules previousModuleVersion, ref Culture culture, ref int standard)
    {
        if (DrxAreaCalculationManager.instance().getProjectCulture(Modules.kAreaCalculationInternational, ref culture) == ResultStatus.kOk)
        {
            ResultStatus eResultStatus = ResultStatus.kNotSet;

            previousModuleVersion = Modules.kAreaCalculationInternational;
            switch((int)culture)
            {
                case (int)Culture.kNeutral:
                    standard  = kStandardNRA;
                    break;
                case (int)Culture.kGerman:
                    standard  =  kStandardDIN;
                    break;
                default:
                    DrxUtil.dbgMessage("DrxAreaCalculationInternationalizationManager::detectPreviousVersion - Invalid project culture for previous module version!");
                    return ResultStatus.kNotSet;
            }

            return eResultStatus;
        }


        return ResultStatus.kFail;
    }


    protected override ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion)
    {
        try
        {
            ResultStatus eResultStatus = base.readOptionsDataFromPreviousVersion(ref previousModuleVersion);

            return eResultStatus;
        }
        finally
        {
        }
    }



    /// <summary>
    /// Does nothing and reports kNotImplementedYet.
    /// </summary>
    protected override ResultStatus init()
    {
        try
        {
            return ResultStatus.kNotImplementedYet;
        }
        finally
        {
        }
    }


    /// <summary>
    /// The order matters here. Room assignment types are read from the previous version into a
    /// temporary array before the base import and applied only after it. View plan data is
    /// synchronised and group types are removed in between. The progress dialog advances three
    /// times, each only if a dialog is open, and the array is disposed when the using block ends.
    /// </summary>
    protected override ResultStatus importData(Modules previousModuleVersion)
    {
        try
        {
            // Called for its effect only; the returned instance is discarded.
            DrxImportDataInstance.instance();

            DrxDictionaryRoomAssignmentTypeData lDictionaryRoomAssignmentTypeData = null;
            using (DrxArray lRoomAssignmentTypeDataFromPrevVersion = new DrxArray())
            {
                // retrieve current data (read only)
                lDictionaryRoomAssignmentTypeData = DrxDictionaryManager.instance().getDictionary(
                                                    "JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE") as DrxDictionaryRoomAssignmentTypeData; 
                // If the dictionary is missing, nothing is read now and nothing is set after the
                // import.
                if (lDictionaryRoomAssignmentTypeData != null)
                {
                    // read from previous version 
                    lDictionaryRoomAssignmentTypeData.readDataFromPreviousVersion(lRoomAssignmentTypeDataFromPrevVersion);
                }


                // advance progress dialog
                if (DrxUiManager.instance().getCurrentProgressDialog() != null)
                    DrxUiManager.instance().ProgressDialogPerfomStep(false);


                //
                // update view plan setup
                //
                DrxAreaCalculationOptionsData      lOptionsData            = mOptionsData as DrxAreaCalculationOptionsData;
                if (lOptionsData != null)
                {
                  // update view plan data (via UI)
                  lOptionsData.LevelPlanViewData.synchronizeToProject(); 

                  lOptionsData.setWorkingFamilyLoaded(); 
                }


                //
                // Call base function
                //
                DrxAreaCalculationManager.instance().removeGroupTypes();
                ResultStatus eResultStatus =  base.importData(previousModuleVersion);


                // advance progress dialog
                if (DrxUiManager.instance().getCurrentProgressDialog() != null)
                    DrxUiManager.instance().ProgressDialogPerfomStep(false);


                //
                // Set and init with room assignment type
                // 
                if (lDictionaryRoomAssignmentTypeData != null)
                {
                    // When the dictionary exists, this status replaces the base import's status as
                    // the method's result.
                    eResultStatus = lDictionaryRoomAssignmentTypeData.setDataFromPreviousVersion(lRoomAssignmentTypeDataFromPrevVersion);
                }


                // advance progress dialog
                if (DrxUiManager.instance().getCurrentProgressDialog() != null)
                    DrxUiManager.instance().ProgressDialogPerfomStep(false);


                // Important!
                DrxContext.currentContext().document().Regenerate();

            
                return eResultStatus;
            }
        }
        finally
        {
        }
    }

    /// <summary>
    /// A typed view of mOptionsData; null when none is set or it has another type.
    /// </summary>
    public DrxAreaCalculationOptionsData AreaCalculationOptionsData
    {
        get
        {
            DrxAreaCalculationOptionsData  lOptionsData = mOptionsData as DrxAreaCalculationOptionsData;
            if (lOptionsData == null)
                return null;

            return lOptionsData;
        }
    }

    /// <summary>
    /// The first call creates the manager; later calls return that same object.
    /// </summary>
    public static DrxAreaCalculationInternationalizationManager instance()
    {
        if (mInstance == null)
        {
            mInstance = new DrxAreaCalculationInternationalizationManager();
            if (mInstance == null)
                return null;
        }
        return mInstance;
    }



  }

}
