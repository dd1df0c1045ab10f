/*
 * Revit external command that removes the building part quantities data from the current project.
 * run asks the project resource manager whether that data exists. If it does, run reads the last
 * build number from the project information parameters and offers to keep or purge the data. On
 * purge it lists what disappeared by comparing snapshots of the document taken before and after.
 * It returns Failed only when the base UI resources are missing, and Succeeded on every other path
 * that returns.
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
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalranix.BrxApplication
{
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
			BrxProjectResourceManager.instance().init();
			// With no such data present, the command says so and ends with success.
			if (BrxProjectResourceManager.instance().areProjectResourceCreated(Modules.kBuildingPartQuantities) != ResultStatus.kFound)
			{
				BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_PurgeBPQ2014_Title"), resourceManager.getString("TaskDialog_PurgeBPQ2014_NothingFound"), TaskDialogButtons.kOk);
			}
			else
			{
				// The build number data and the persistency context are disposed in the finally
				// blocks, inner one first, whichever option the dialog returns.
				BrxBuildNumberData brxBuildNumberData = new BrxBuildNumberData(Modules.kBuildingPartQuantities);
				try
				{
					BrxPersistencyContext brxPersistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters);
					try
					{
						// Parameters are read from the project information element, so the build
						// number shown is the one stored there.
						brxPersistencyContext.Element = BrxContext.currentContext().document().ProjectInformation;
						brxBuildNumberData.getParameters(brxPersistencyContext);
						string lastBuildNumber = null;
						brxBuildNumberData.getLastBuildNumberToString(ref lastBuildNumber);
						string mainInstruction = resourceManager.getString("TaskDialog_PurgeBPQ2014_MainInstructions");
						// If lastBuildNumber stays null, string.Replace removes the placeholder
						// instead of inserting text.
						mainInstruction = mainInstruction.Replace("{BUILD_NUMBER}", lastBuildNumber);
						// The purge option is the second command link; leaving the data, closing
						// or cancelling the dialog leaves the data in place.
						if (BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_PurgeBPQ2014_Title"), mainInstruction, null, TaskDialogButtons.kCancel, resourceManager.getString("TaskDialog_PurgeBPQ2014_Option_LeaveExisting"), resourceManager.getString("TaskDialog_PurgeBPQ2014_OptionDetailed_LeaveExisting"), resourceManager.getString("TaskDialog_PurgeBPQ2014_Option_Purge"), resourceManager.getString("TaskDialog_PurgeBPQ2014_OptionDetailed_Purge"), null, null, null, null, TaskDialogButtons.kNo) == TaskDialogButtons.kOption2)
						{
							Document document = BrxContext.currentContext().document();
							// This snapshot must be taken before purgeProjectResourceData runs, or
							// the difference below would be empty.
							List<string> before = projectResources(document);
							BrxProjectResourceManager.instance().purgeProjectResourceData(Modules.kBuildingPartQuantities);
							// Says what the purge removed: the elements and parameter bindings gone since.
							string removed = string.Join(Environment.NewLine, before.Except(projectResources(document)));
							// Except is a set difference: a line such as Wall 123 "X" present
							// before and absent after is listed once, lines found only in the
							// second snapshot are not listed, and a renamed element appears under
							// its old line.
							BrxUiManager.instance().showTaskDialog_InstructionContent(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_PurgeBPQ2014_Title"), resourceManager.getString("TaskDialog_PurgeBPQ2014_Purged"), removed, TaskDialogButtons.kOk);
							// The command is disabled only after a purge; keeping the data leaves
							// it enabled.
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

		/// <summary>
		/// The document's elements and parameter bindings, one line each.
		/// </summary>
		private static List<string> projectResources(Document document)
		{
			// Each non-type element becomes a line of its class name, integer id and quoted name,
			// so two elements give different lines even when they share a name.
			List<string> resources = new FilteredElementCollector(document).WhereElementIsNotElementType().Select(e => e.GetType().Name + " " + e.Id.IntegerValue + " \"" + e.Name + "\"").ToList();
			// Bound parameter definitions are added by name only, so a binding counts as removed
			// only when no binding with that name remains.
			DefinitionBindingMapIterator binding = document.ParameterBindings.ForwardIterator();
			while (binding.MoveNext())
				resources.Add("Parameter \"" + binding.Key.Name + "\"");
			return resources;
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
