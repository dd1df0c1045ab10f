/*
 * Lets the user hide or show BuildingBook tags by category through a dialog. Before the dialog
 * opens, run gives it the options object held by the internationalization manager's singleton and
 * checks the schedule definition parameter. Visibility is applied again only if the user presses
 * OK and the dialog reports changes to apply.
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
  public class BrxHideShowByCategoryCmd : BrxExternalCommand, IExternalCommand
  {
    public BrxHideShowByCategoryCmd()
      : base()
    {
      mCommand = Commands.kBuildingbook_HideShowByCategory;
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
      using (var selectedElements = new ElementSet())
      {
        var dlg = new BrxUiDialogBbiHideShowByCategory(BrxPrompt.mDefaultData, BrxUtil.getHelpExecutor());
        // The dialog works on the same options instance that the material-ID and QID commands
        // change.
        dlg.CalculationOptions = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;

        var definitionParamsManager = BrxBuildingBookScheduleParametersManager.instance();
        // The definition parameter is checked before the dialog is shown, not after.
        definitionParamsManager.checkDefinitionParameter();
        
        var dialogResult = dlg.showDialog();
        // Any result other than OK still returns Succeeded, so closing the dialog is not reported
        // to Revit as a cancelled command.
        if (dialogResult != System.Windows.Forms.DialogResult.OK)
        {
          return Result.Succeeded;
        }

        // If the user presses OK but the dialog reports no changes, visibility is left as it is.
        if (dlg.MustApplyChanges)
        {
          var visibilityChecker = new BrxBbiTagsVisibilityChecker();
          // Both flags are true here, while the material-ID commands pass (true, false) and the
          // QID commands pass (false, true).
          BrxBbiQuantityIdManager.instance().applyVisibility(true, true, visibilityChecker);
        }
      }

      return Result.Succeeded;

    }

    public override string name()
    {
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookHideShowByCategory");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }

  } // BrxHideShowByCategoryCmd
}
