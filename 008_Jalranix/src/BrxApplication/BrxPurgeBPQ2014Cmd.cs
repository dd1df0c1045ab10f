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
using System;

namespace Jalranix.BrxApplication
{
	/// <summary>
	/// Command that offers to purge quantity data left by the older module, and does so only after
	/// the user confirms.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class BrxPurgeBPQ2014Cmd : BrxExternalCommand, IExternalCommand
	{
		public BrxPurgeBPQ2014Cmd()
		{
			bool flag = false;
			try
			{
				this.mCommand = Commands.kBuildingbook_PurgeBPQ2014;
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

		public override Result run()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (resourceManager == null)
			{
				return Result.Failed;
			}
			// The project resources must be initialised before asking whether the module data
			// exists.
			BrxProjectResourceManager.instance().init();
			// With no such data present, the command ends with success and no dialog is shown.
			if (BrxProjectResourceManager.instance().areProjectResourceCreated(Modules.kBuildingBookInternational) == ResultStatus.kOk)
			{
				BrxBuildNumberData brxBuildNumberData = new BrxBuildNumberData(Modules.kBuildingBookInternational);
				try
				{
					// The build number is read from the project information element of the current
					// document.
					BrxPersistencyContext brxPersistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters);
					try
					{
						brxPersistencyContext.Element = BrxContext.currentContext().document().ProjectInformation;
						brxBuildNumberData.getParameters(brxPersistencyContext);
						string text = null;
						brxBuildNumberData.getLastBuildNumberToString(ref text);
						string text2 = resourceManager.getString("TaskDialog_PurgeBPQ2014_MainInstructions");
						// The last build number recorded for that data replaces the {BUILD_NUMBER}
						// placeholder.
						text2 = text2.Replace("{BUILD_NUMBER}", text);
						// The second command link returns the Cancel code, so the purge option
						// maps to Cancel; the dialog's own default result is No, which leaves the
						// data in place.
						if (BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_PurgeBPQ2014_Title"), text2, null, TaskDialogButtons.kCancel, resourceManager.getString("TaskDialog_PurgeBPQ2014_Option_LeaveExisting"), resourceManager.getString("TaskDialog_PurgeBPQ2014_OptionDetailed_LeaveExisting"), resourceManager.getString("TaskDialog_PurgeBPQ2014_Option_Purge"), resourceManager.getString("TaskDialog_PurgeBPQ2014_OptionDetailed_Purge"), null, null, null, null, TaskDialogButtons.kNo) == TaskDialogButtons.kCancel)
						{
							BrxProjectResourceManager.instance().purgeProjectResourceData(Modules.kBuildingBookInternational);
							// After purging, the command is disabled because there is nothing left
							// to purge.
							BrxUiManager.instance().enableCommandPurgeBPQ2014(false);
						}
					}
					finally
					{
						((IDisposable)brxPersistencyContext).Dispose();
					}
				}
				finally
				{
					((IDisposable)brxBuildNumberData).Dispose();
				}
			}
			return Result.Succeeded;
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
