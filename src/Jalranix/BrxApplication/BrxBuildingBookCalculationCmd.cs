/*
 * Revit external command that opens the BuildingBook calculation style dialog and reports how it
 * closed. Execute passes Revit's session data to the base class init along with the BuildingBook
 * project id, and run delegates to the static runCommand. runCommand first checks that its
 * resource managers are present and that the shared parameters are in a usable state. It then sets
 * up the geometry manager around the modal dialog and clears shared BuildingBook and prompt state
 * once the dialog closes.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxParameters;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using static Jalranix.BrxEnums.Modules;
using static Jalranix.BrxUtils.BrxUtil;
using ResultStatus = Jalranix.BrxEnums.ResultStatus;

namespace Jalranix.BrxApplication
{
  /// <summary>
  /// Class added for the BuildingBook application to get the Revit external command class.
  /// </summary>
  [Regeneration(RegenerationOption.Manual)]
  [Transaction(TransactionMode.Manual)]
  public class BrxBuildingBookCalculationCmd : BrxExternalCommand,
    IExternalCommand
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public BrxBuildingBookCalculationCmd() 
    {
      try
      {
        mCommand = Commands.kNone;
      }
      catch
      {
        // If construction throws, the instance is disposed before the exception is rethrown, so
        // cleanup runs before the caller sees the error.
        Dispose();
        throw;
      }
    }

    /// <summary>
    /// Runs command of BuildingBook add-in.
    /// </summary>
    /// <param name="commandData">Object containing Revit session specific information.</param>
    /// <param name="message">Error message, user can specify in this string.</param>
    /// <param name="elements">Revit elements (<seealso cref="Element"/>) matching. Lets the failure referencing element.</param>
    /// <returns>Result (failed, cancelled, successful) of command.</returns>
    public virtual Autodesk.Revit.UI.Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements
      )
    {
      // The base class init receives the BuildingBook project id with Revit's arguments and
      // produces the Result handed back to Revit.
      return init(Projects.kBuildingBook, commandData, ref message, elements);
    }
    /// <summary>
    /// Runs BuildingBook plug-in.
    /// </summary>
    /// <returns>Success or failure of run.</returns>
    public override Autodesk.Revit.UI.Result run()
    {
      bool askForCanceling = true;
      return runCommand(ref msMessage, askForCanceling);
    }

    public override string name()
    {
      // The transaction name comes from a resource key, so its text follows the loaded UI
      // resources.
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculation");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }

    /// <summary>
    /// BuildingBook calculation command.
    /// </summary>
    public static Autodesk.Revit.UI.Result runCommand(ref string message, bool bCheckForClonedElements)
    {
      BrxResourceManager uiCmnResMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      BrxResourceManager projResMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase_Project);
      BrxResourceManager resMgr = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project, BrxUtil.getCommonAssembly());

      // Each missing resource manager ends the command as Failed without any message, because
      // later steps read their strings from these managers.
      if (uiCmnResMgr is null)
      {
        return Autodesk.Revit.UI.Result.Failed;
      }

      if (projResMgr is null)
      {
        return Autodesk.Revit.UI.Result.Failed;
      }

      if (resMgr is null)
      {
        return Autodesk.Revit.UI.Result.Failed;
      }

      string errMsg;
      Parameter param = null;

      //AreaCalculationProjectVars shared parameters file not loaded
      if (
          BrxParametersManager.instance().getSharedParametersFile() == ResultStatus.kParameterNotInitialized &&
          BrxUtil.getParameterByName(BrxContext.currentContext().document().ProjectInformation, "AreaCalculationProjectVars", ref param) == ResultStatus.kOk
          )
      {

        // Reached only when the shared parameters file reports not initialized while the project
        // information still has AreaCalculationProjectVars. The detail text is the extended
        // application path followed by the shared parameters file name resource.
        errMsg = BrxUtilDb.getRevitExtendedApplicationPath();

        errMsg +=
            resMgr.getString("FileTxtSharedParameters");

        BrxUiManager.instance().showTaskDialog_Error
          (
            BrxUiManager.instance().getCurrentDialog(),
            projResMgr.getString("TaskDialog_Error"),
            projResMgr.getString("ERROR_Shared_Parameter_File_Not_Found"),
            errMsg
          );

        // This return happens before the geometry manager is initialized, so there is nothing to
        // release.
        return Autodesk.Revit.UI.Result.Failed;
      }

      // Paired with done() after the dialog closes, so the geometry state lasts only while the
      // dialog is open.
      BrxFullGeometryManager.instance().init();
      BrxUiDialogBbiCalculationStyle ui = new BrxUiDialogBbiCalculationStyle(
          BrxPrompt.mDefaultData,
          BrxUtil.getHelpExecutor()
      );

      if (ui is null) 
      {
        return Autodesk.Revit.UI.Result.Failed;
      }

      System.Windows.Forms.DialogResult dlgResult = ui.showDialog();

      // Clearing the edited calculation type and previous view data keeps the next run from
      // starting with leftovers from this one.
      BrxBuildingBookManager.instance().CurrentEditedCalculationType = null;
      BrxPrompt.mPreviousViewData = null;
      BrxFullGeometryManager.instance().done();

      // Only Cancel maps to Cancelled; OK, Close or any other dialog result reports Succeeded.
      return (dlgResult == System.Windows.Forms.DialogResult.Cancel) ?
        Autodesk.Revit.UI.Result.Cancelled
        : Autodesk.Revit.UI.Result.Succeeded;
    }
  }
}
