/*
 * Defines two commands that turn material-ID visibility on or off for every category at once. Both
 * follow the same three steps. First they set the flag in the shared BuildingBook options. Then
 * they check the schedule definition parameter. Last they apply visibility through the quantity-id
 * manager with the first flag true and the second false. The two commands differ only in the bool
 * they store and in their command ids and transaction names.
 */
using System.Windows.Forms;



using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
   
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxApplication
{
  [TransactionAttribute(TransactionMode.Manual)]
  [RegenerationAttribute(RegenerationOption.Manual)]
  public class BrxShowMaterialIDsCmd : BrxExternalCommand, IExternalCommand
  {
    public BrxShowMaterialIDsCmd()
      : base()
    {
      // Set to the show variant; BrxHideMaterialIDsCmd sets the matching hide value.
      mCommand = Commands.kBuildingbook_MaterialIDsShow;
    }
  
    public virtual Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements)
    {
      return init(Projects.kBuildingBook, commandData, ref message, elements);
    }

    public override Result run()
    {
      var options = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
      // The flag is stored on the shared options object, so later visibility passes read the new
      // setting.
      options.setMaterialIdVisibilityForAllCategories(true);

      var definitionParamsManager = BrxBuildingBookScheduleParametersManager.instance();
      // The definition parameter is checked after the option changes and before visibility is
      // applied.
      definitionParamsManager.checkDefinitionParameter();

      var visibilityChecker = new BrxBbiTagsVisibilityChecker();
      // Passes (true, false), the same pair as the hide command; the QID commands pass (false,
      // true).
      BrxBbiQuantityIdManager.instance().applyVisibility(true, false, visibilityChecker);
      
      return Result.Succeeded;
    }

    public override string name()
    {
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculationCommandShowMaterialIDs");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }
    
  } // BrxShowMaterialIDsCmd

  [TransactionAttribute(TransactionMode.Manual)]
  [RegenerationAttribute(RegenerationOption.Manual)]
  public class BrxHideMaterialIDsCmd : BrxExternalCommand, IExternalCommand
  {
    public BrxHideMaterialIDsCmd()
      : base()
    {
      mCommand = Commands.kBuildingbook_MaterialIDsHide;
    }

    public virtual Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements)
    {
      return init(Projects.kBuildingBook, commandData, ref message, elements);
    }

    public override Result run()
    {
      var options = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
      // Mirrors the show command with false; every other step is the same.
      options.setMaterialIdVisibilityForAllCategories(false);

      var definitionParamsManager = BrxBuildingBookScheduleParametersManager.instance();
      definitionParamsManager.checkDefinitionParameter();

      var visibilityChecker = new BrxBbiTagsVisibilityChecker();
      // Same call and arguments as in the show command; only the option stored just above differs.
      BrxBbiQuantityIdManager.instance().applyVisibility(true, false, visibilityChecker);
       
      return Result.Succeeded;
    }

    public override string name()
    {
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculationCommandHideMaterialIDs");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }

  } // BrxHideMaterialIDsCmd

}
