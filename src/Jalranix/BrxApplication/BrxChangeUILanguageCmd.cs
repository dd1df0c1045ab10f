/*
 * Revit external command that switches the user interface language. run fetches the resource
 * managers of the international building book module and of the base UI module, and ends with
 * Failed if either is missing. Otherwise it passes the base UI's help file name and the
 * language-selection help id to the application manager's changeUILanguage.
 */
using Jalranix;
using Jalranix.BrxApplication;
using Jalranix.CyvivikApplication;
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
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class BrxChangeUILanguageCmd : BrxExternalCommand, IExternalCommand
	{
		public BrxChangeUILanguageCmd()
		{
			bool flag = false;
			try
			{
				this.mCommand = Commands.kBuildingbook_ChangeUILanguage;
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
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (resourceManager2 == null)
			{
				return Result.Failed;
			}
			if (resourceManager == null)
			{
				return Result.Failed;
			}
			// Both strings come from the resource managers checked above; the base UI manager is
			// checked first, though either one missing gives the same Failed result.
			CyvivikApplicationManager.instance().changeUILanguage(resourceManager2.getString("Help_FileName"), resourceManager.getString("Help_UILanguageSelection"));
			return Result.Succeeded;
		}

		public override string name()
		{
			return BrxUiCmnStringResources.getTransactionName("TransactionBuildingBookCommandChangeUILanguage");
		}

		public override BrxExternalApplication externalApplication()
		{
			return BrxBuildingBookApp.getApplication();
		}
	}
}
