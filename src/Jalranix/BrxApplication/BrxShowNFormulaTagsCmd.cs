/*
 * Defines two commands that show or hide quantity-id (QID) tags for every category. Each sets the
 * quantity-id flag on the shared BuildingBook options and then applies visibility through the
 * quantity-id manager with the flags (false, true). Unlike the material-ID and
 * hide/show-by-category commands, neither checks the schedule definition parameter before
 * applying.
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
  public class BrxShowQIDsCmd : BrxExternalCommand, IExternalCommand
  {
    public BrxShowQIDsCmd()
      : base()
    {
      // Set to the QID-show value; BrxHideQIDsCmd sets the matching hide value.
      mCommand = Commands.kBuildingbook_QIDsShow;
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
      // The quantity-id flag lives on the same options instance that the other BuildingBook
      // commands read.
      options.setQuantityIdVisibilityForAllCategories(true);
      var visibilityChecker = new BrxBbiTagsVisibilityChecker();
      // The order (false, true) is the reverse of what the material-ID commands pass.
      BrxBbiQuantityIdManager.instance().applyVisibility(false, true, visibilityChecker);
      return Result.Succeeded;
    }

    public override string name()
    {
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculationCommandShowQIDs");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }
    
  } // BrxShowQIDsCmd

  [TransactionAttribute(TransactionMode.Manual)]
  [RegenerationAttribute(RegenerationOption.Manual)]
  public class BrxHideQIDsCmd : BrxExternalCommand, IExternalCommand
  {
    public BrxHideQIDsCmd()
      : base()
    {
      mCommand = Commands.kBuildingbook_QIDsHide;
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
      // Only this bool differs from BrxShowQIDsCmd.run; the apply call below is the same.
      options.setQuantityIdVisibilityForAllCategories(false);
      var visibilityChecker = new BrxBbiTagsVisibilityChecker();
      // Both QID commands pass the same flags, so the result depends only on the option stored
      // above.
      BrxBbiQuantityIdManager.instance().applyVisibility(false, true, visibilityChecker);
       
      return Result.Succeeded;
    }

    public override string name()
    {
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculationCommandHideQIDs");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }

  } // BrxHideQIDsCmd

}
