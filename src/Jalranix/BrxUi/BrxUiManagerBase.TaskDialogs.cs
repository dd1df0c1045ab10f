using System;
using System.Windows.Forms;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// The members of the UI manager base that the derived BrxUiManager uses and overrides: the
	/// progress dialog, the task dialogs, the common strings and disposal.
	/// </summary>
	public partial class BrxUiManagerBase : IDisposable
	{
		protected System.Windows.Forms.Form mpDialogProgress;
		protected bool mbUpdateProgressFromUIOnly;

		/// <summary>
		/// The progress dialog while one is open, else the current dialog.
		/// </summary>
		public System.Windows.Forms.Form getCurrentDialog()
		{
			System.Windows.Forms.Form theDialog = mpDialogProgress;
			if (null == theDialog)
			{
				theDialog = mpDialog;
			}
			return theDialog;
		}

		// progress dialogs
		public virtual System.Windows.Forms.Form getCurrentProgressDialog()
		{
			return mpDialogProgress;
		}

		public virtual void setCurrentProgressDialog(System.Windows.Forms.Form prgDlg, bool bUIOnly)
		{
			mpDialogProgress = prgDlg;
			mbUpdateProgressFromUIOnly = bUIOnly;
		}

		public virtual TaskDialogButtons showTaskDialog_InstructionContent(Form parentWnd, string sTitle,
																	   string sMainInstruction,
																	   string sContentText,
																	   TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_InstructionContentDetails(Form parentWnd, string sTitle,
																			 string sMainInstruction,
																			 string sContentText,
																			 string sDetailsText,
																			 TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_Error(Form parentWnd, string sTitle,
																	 string sMainInstruction,
																	 string sContentText)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_Instruction(Form parentWnd, string sTitle,
																   string sMainInstruction,
																   TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_OptionsCommandLinks(Form parentWnd, string sTitle,
																			   string sMainInstruction,
																			   string sContentText,
																			   TaskDialogButtons defaultOption,
																			   string sOption1Text,
																			   string sOption1ContentText,
																			   string sOption2Text,
																			   string sOption2ContentText,
																			   string sOption3Text,
																			   string sOption3ContentText,
																			   string sOption4Text,
																			   string sOption4ContentText,
																			   TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_OptionsCommandLinks(Form parentWnd, string sTitle,
																			   string sMainInstruction,
																			   string sContentText,
																			   TaskDialogButtons defaultOption,
																			   string sOption1Text,
																			   string sOption2Text,
																			   string sOption3Text,
																			   string sOption4Text,
																			   TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_Validate(Form parentWnd, string sTitle,
																		string sMainInstruction,
																		object rangeStart, object rangeEnd,
																		ValidationRangeType rangeType,
																		Units unit,
																		TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		public virtual TaskDialogButtons showTaskDialog_Validate(Form parentWnd, string sTitle,
																		string sMainInstruction,
																		TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (TaskDialogButtons)(-10);
		}

		// conversions
		/// <summary>
		/// The combo box items as a BrxArray, null items left out.
		/// </summary>
		public virtual Jalranix.BrxUtils.BrxArray convertFromComboListToArray(ComboBox.ObjectCollection items)
		{
			if (items == null)
				return null;

			Jalranix.BrxUtils.BrxArray brxArray = new Jalranix.BrxUtils.BrxArray();
			for (int i = 0, max = items.Count; i < max; i++)
			{
				object o = items[i];
				if (o != null)
				{
					brxArray.add(o as IComparable);
				}
			}
			return brxArray;
		}

		// protected implementation
		// localization support
		public virtual string getCommonString(string strName)
		{
			// empty string
			return "";
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
