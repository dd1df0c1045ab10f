/*
 * Runs the command that switches the user interface language of the local help. Execute passes the
 * area calculation project and Revit's arguments to the inherited init. run fetches the
 * international and base resource managers and fails if either one is missing. It then asks the
 * shared application manager to change the language, using the HELP_FILENAME string from the base
 * module and the Help_UILanguageSelection string from the international module.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using UIResult = Autodesk.Revit.UI.Result;

namespace Jalranix.DrxApplication
{
    /// <summary>
    /// Manual transaction and regeneration modes mean Revit opens no transaction for this command
    /// on its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class DrxChangeUILanguageCmd : DrxExternalCommand, IExternalCommand
    {
        #region Public methods

        public DrxChangeUILanguageCmd()
		{
			// The command identifier is set in the constructor so that it is in place before
			// Execute runs.
			mCommand = Commands.kAreabook_ChangeUILanguage;
		}

        public virtual UIResult Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

		#endregion

		public override UIResult run()
		{
            DrxResourceManager deuResourceMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            DrxResourceManager dlgMgrCSVResourceMgr = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            // Both resource managers are required, so a missing one ends the command as Failed
            // before the application manager is touched.
            if (null == dlgMgrCSVResourceMgr)
            {
                return UIResult.Failed;
            }

            if (null == deuResourceMgr)
            {
                return UIResult.Failed;
            }

            DrxApplicationManager mgr = DrxApplicationManager.instance();

            //Change UI Language of local help
            mgr.changeUILanguage(dlgMgrCSVResourceMgr.getString("HELP_FILENAME"), deuResourceMgr.getString("Help_UILanguageSelection"));

            return UIResult.Succeeded;
        }

        #region Protected methods

        public override string name()
        {
            // The transaction name is looked up by key in the shared string resources.
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandChangeUILanguage");
		}

        public override DrxExternalApplication externalApplication()
		{
            return DrxAreaCalculationApp.getApplication();
		}

		#endregion
	}
}
