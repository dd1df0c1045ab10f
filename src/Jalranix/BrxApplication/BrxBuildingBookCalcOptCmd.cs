using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// Allows to modify the settings for the Building Book calculation via a user dialog.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class BrxBuildingBookCalcOptCmd : BrxExternalCommand, IExternalCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BrxBuildingBookCalcOptCmd()
        {
            bool completed = false;
            try
            {
                this.mCommand = Commands.kBuildingbook_CalculationOptions;

                completed = true;
            }
            finally
            {
                // If setting up the command throws, the partly built object is disposed here so it
                // does not leak; on success completed prevents this.
                if (!completed) base.Dispose(true);
            }
        }
        
        /// <summary>
        /// Called from Revit and must remain public - cannot be made protected
        /// </summary>
        virtual public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return this.init(Projects.kBuildingBook, commandData, ref message, elements);
        }

        /// <summary>
        /// Based on BrxCommand.run(), implement as required
        /// </summary>
        public override Result run()
        {
            return runCommand(ref this.msMessage, true);
        }

        /// <summary>
        /// Based on BrxCommand.name(), implement for a custom name.  Used in debug and within undo/redo
        /// </summary>
        public override string name()
        {
              return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculation");
        }

        public override BrxExternalApplication externalApplication()
        {
            return BrxBuildingBookApp.getApplication();
        }

        /// <summary>
        /// Runs the command
        /// </summary>
        public static Result runCommand(ref string message, bool bCheckForClonedElements)
        {
            BrxResourceManager resManagerUI = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager resManager   = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            BrxResourceManager resManagerBB = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project, BrxUtil.getCommonAssembly());

            if (null == resManagerUI)
                return Result.Failed;
            if (null == resManager)
                return Result.Failed;
            if (null == resManagerBB)
                return Result.Failed;

            Parameter paraCheck = null;
            //When requesting shared parameters, if we detect our rETs, but don't have a file, emit error
            if (ResultStatus.kSharedParameterFileNotfound == BrxParametersManager.instance().getSharedParametersFile() &&
                ResultStatus.kOk == BrxUtil.getParameterByName(BrxContext.currentContext().document().ProjectInformation,
                                                                    "AreaCalculationProjectVars", ref paraCheck))
            {
                // The message detail is the extended application path joined with the expected
                // shared parameter file name from resources.
                string extraInfo = BrxUtilDb.getRevitExtendedApplicationPath();
                extraInfo += resManagerBB.getString("FileTxtSharedParameters");
                BrxUiManager.instance().showTaskDialog_Error(BrxUiManager.instance().getCurrentDialog(), resManager.getString("TaskDialog_Error"),
                                                                                                         resManager.getString("ERROR_Shared_Parameter_File_Not_Found"), extraInfo);
                return Result.Failed;
            }

            BrxUiDialogCalculationSettings dialogSettings = new BrxUiDialogCalculationSettings(BrxPrompt.mDefaultData,
                                                                        BrxUtil.getHelpExecutor());

            if (null == dialogSettings)
                return Result.Failed;

            dialogSettings.Data = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
            // Any result other than Cancel, including closing with OK, counts as success for
            // Revit.
            return (DialogResult.Cancel != dialogSettings.showDialog() ? Result.Succeeded : Result.Cancelled);
        }
    }
}
