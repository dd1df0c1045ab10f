using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;


namespace Jalranix.BrxUi
{
	public class BrxBbiPrompt : BrxPrompt
	{
		/// <summary>
		/// selects Revit elements, which are listed in the schedule 
		/// </summary>
		/// <param name="references">returns selected references</param>
		/// <returns>status: can be cancel or ok, ok when references is not null</returns>
		public static ResultStatus selectElements(
			ref IList<Reference> references)
		{
			ResultStatus stat = ResultStatus.kTransactionAborted;
			BrxResourceManager r = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (r == null)
			{
				return ResultStatus.kFail;
			}

			string p = r.getString("PROMPT_Elements");

			try
			{
				// get elements
				references =
					BrxContext.currentContext().uiDocument().Selection.PickObjects(
					ObjectType.Element, new BrxBbiElementFilter(), p);

				// check if original elements are inside picked reference elements, Families resp.
				BrxBbiPrompt.filterElements(ref references);
				// Always Succeeded here, because PickObjects throws when cancelled and
				// filterElements never sets references to null.
				stat = references == null ? 
					ResultStatus.kTransactionAborted : ResultStatus.kOk;
			}
			catch (Exception)
			{
				// PickObjects reports a cancelled pick by throwing, so any exception is treated as
				// a user cancel.
				stat = ResultStatus.kTransactionAborted;
			}

			return stat;
		}

		/// <summary>
		/// function which filters from a Reference list elements , which
		/// are part of a part
		/// </summary>
		/// <param name="references">in and out parameter - input reference list 
		/// and output filtered reference list</param>
		/// <returns>status whether function was successful or not</returns>
		public static ResultStatus filterElements(
			ref IList<Reference> references)
		{
			BrxElementIdArray original = null;
			if (references == null)
			{
				return ResultStatus.kFail;
			}

			List<Reference> l = new List<Reference>();
			ResultStatus stat = ResultStatus.kOk;
			foreach (Reference r in references)
			{
				// References whose element cannot be resolved are dropped from the result.
				Element e = BrxElementId.getElement(r.ElementId);
				if (e == null)
				{
					continue;
				}

				Reference reference = r;
				Part p = e as Part;
				// Only parts that are not excluded are swapped; the original element replaces the
				// part only when it has exactly one original, otherwise the part reference is
				// kept.
				if (p != null && !p.Excluded)
				{
					using (original = new BrxElementIdArray())
					{
						BrxUtil.getPartOriginalElementIds(p, original);
						if (original.Count == 1)
						{
							Element f = original.getElementAt(0);
							if (f != null)
							{
								reference = new Reference(f);
							}
						}
					}
				}

				l.Add(reference);
			}

			references = l;
			return stat;
		}

		// check if the family files exist - otherwise quantification is broken
		public static ResultStatus checkFamilyFiles(bool bExportSchedule)
		{
			ResultStatus stat = ResultStatus.kOk;
			List<BrxFamily> l = new List<BrxFamily>();

			string familys = string.Empty;
			int i = 0;

			// it is enough when one entry is missing to display information and to break up
			l.Add(BrxBbiQuantityIdManager.instance().QuantityIdFamily);

			if (bExportSchedule)
			{
				l.Add(BrxBbiQuantityIdManager.instance().FinishMaterialFamily);
			}

			l.Add(BrxBbiQuantityIdManager.instance().FinishSymbolFamily);

			foreach (BrxFamily fam in l)
			{
				// All missing families are collected so one dialog lists every name, each indented
				// and on its own line.
				if (fam != null && !fam.familyFileExist())
				{
					stat = ResultStatus.kFileNotFound;

					if (i > 0)
					{
						familys += Environment.NewLine;
					}
					familys += "    ";	// indentation
					familys += fam.Name;
					i++;
				}
			}

			if (stat == ResultStatus.kFileNotFound)
			{
				BrxResourceManager rrm =
						BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

				BrxResourceManager rm =
						BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

				if (rrm == null || rm == null)
				{
					return ResultStatus.kFail;
				}

				IDictionary<string, string> ht = BrxContext.currentContext().application().GetLibraryPaths();
				if (ht == null)
				{
					return ResultStatus.kFail;
				}

				// Without the "Buildingbook Library" entry in the library paths the missing names
				// cannot be pointed to a folder, so a different message is shown.
				if (ht.ContainsKey("Buildingbook Library"))
				{
					string d = String.Format(
						rrm.getString("ERROR_MissingFamily_BBIDetails"), 
						ht["Buildingbook Library"], 
						familys);

					BrxUiManager.instance().showTaskDialog_InstructionContent(
						BrxUiManager.instance().getCurrentDialog(),
						rrm.getString("TaskDialog_Title_MissingFamily_BBI"),
						rrm.getString("ERROR_MissingFamily_BBI_Calculation"),
						d,
						TaskDialogButtons.kOk);
				}
				else
				{
					BrxUiManager.instance().showTaskDialog_InstructionContent(
						BrxUiManager.instance().getCurrentDialog(),
						rm.getString("TaskDialog_Title_MissingBuildingbookLibraryName"),
						rm.getString("ERROR_MissingBuildingbookLibraryName"),
						rm.getString("ERROR_MissingBuildingbookLibraryName_Details"),
						TaskDialogButtons.kOk);
				}
			}

			// FileNotFound is returned even after the dialog is shown, so callers can stop the
			// calculation.
			return stat;
		}

		#region // attributes

		public static BrxBbiPrompt mDefaultData = new BrxBbiPrompt();

		private IList<Reference> mContourElementsList = null;
		private IList<Reference> mContourDetectedElementsList = null;

		#endregion
	}
}
