using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxApplication;

namespace Jalranix.DrxApplication
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class DrxAreaCalculationOptionsCmd : DrxExternalCommand, IExternalCommand
    {
	    //!	Construction
	    public DrxAreaCalculationOptionsCmd()
	    {
		    mCommand = Commands.kAreabook_AreaCalculationOptions;
	    }

	    #region Methods

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        { 
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        //!	Opens the options dialog on the options of the current standard;
        //!	any result other than Cancel counts as success.
        public override Result run()
        {
            using (DrxUiDialogAreaCalculationOptions dlg = new DrxUiDialogAreaCalculationOptions())
            {
                dlg.Data = Jalranix.DrxDataManagers.DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                return (dlg.showDialog() != System.Windows.Forms.DialogResult.Cancel) ? Result.Succeeded : Result.Cancelled;
            }
        }

        //!	\copydoc DrxExternalCommand::name
        public override string name() 
	    {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationOptions");
	    }
	
	    //!	Access to the external application ownning this command
	    //!	\return The external application.
        public override DrxExternalApplication externalApplication() 
	    {
		    return (DrxAreaCalculationApp.getApplication());
	    }
        #endregion
    }

    /// <summary>
    /// The options command is available only when nothing is selected; null input disables it.
    /// </summary>
    public class DrxAreaCalculationOptionsCmdAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// Returns a value indicating whether the command object can be used in the current context.
        /// </summary>
        /// <param name="applicationData">The wrapper class of the running Autodesk Revit application.</param>
        /// <param name="selectedCategories">A current set of selected categories in the document.</param>
        /// <returns></returns>
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories == null)
                return false;

		    return (selectedCategories.IsEmpty ? true : false);
	    }
    }
}
