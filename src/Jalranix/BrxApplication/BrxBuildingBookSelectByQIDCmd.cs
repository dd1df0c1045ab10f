/*
 * Revit external command that opens the select-by-quantity-id dialog for the building book
 * project. The constructor sets the command id, and Execute hands Revit's command data to the
 * shared base initialisation. run shows the dialog with the default prompt data and the help
 * executor. Manual transaction mode leaves any document transactions to the code it runs.
 */
using Jalranix;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.BrxApplication
{
	/// <summary>
	/// Command that selects elements by quantity ID through its dialog.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class BrxBuildingBookSelectByQIDCmd : BrxExternalCommand, IExternalCommand
	{
		public BrxBuildingBookSelectByQIDCmd()
		{
			// If setting the command id throws, the finally block disposes the base object before
			// the exception leaves the constructor.
			bool flag = false;
			try
			{
				this.mCommand = Commands.kBuildingbook_SelectByQID;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			return base.init(Projects.kBuildingBook, commandData, ref message, elements);
		}

		/// <summary>
		/// Opens the select-by-quantity-id dialog; Cancel gives Cancelled.
		/// </summary>
		public override Result run()
		{
			using (BrxUiDialogSelectElementByQID dlg = new BrxUiDialogSelectElementByQID(BrxPrompt.mDefaultData, BrxUtil.getHelpExecutor()))
				return dlg.showDialog() == System.Windows.Forms.DialogResult.Cancel ? Result.Cancelled : Result.Succeeded;
		}

		public override string name()
		{
			return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookSelectByQID");
		}

		public override BrxExternalApplication externalApplication()
		{
			return BrxBuildingBookApp.getApplication();
		}
	}
}
