using System;
using System.Windows.Forms;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// Asks for the name of a copy of a type; the name must not be one of names.
	/// </summary>
	public class BrxUiDialogDuplicate : BrxUiDialog
	{
		private System.Windows.Forms.Label mLblName;
		private System.Windows.Forms.TextBox mTextBoxName;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private string msNewName;
		private BrxArray mNames;
		private bool mOkClicked;
		private bool mbCaseSensitive;
		private string msHelpFileName;
		private string msHelpPage;

		/// <summary>
		/// names may be null: no number is then skipped and the proposal is always newName followed
		/// by " 2".
		/// </summary>
		public BrxUiDialogDuplicate(string newName, BrxArray names, bool bCaseSensitive, BrxIFormatQuantityData prompt)
			: base("DuplicateDialog", prompt)
		{
			try
			{
				// Proposes a numbered variant of the given name that names does not hold yet,
				// starting from 2: "Office 2", "Office 3", ...
				int nr = 2;
				msNewName = newName + " " + nr;
				while (names != null && names.find(msNewName))
				{
					msNewName = newName + " " + (++nr);
				}
				// The controls must exist before the text box is filled below.
				InitializeComponent();
				initValidation(OK, Cancel, null);

				// The box starts empty, so setting a non-empty proposal raises TextChanged, which
				// enables OK.
				mTextBoxName.Text = msNewName;
				mNames = names;
				mbCaseSensitive = bCaseSensitive;
			}
			catch (Exception)
			{
				// Releases the partly built window before rethrowing.
				base.Dispose(true);
				throw;
			}
		}

		public string NewName
		{
			get { return msNewName; }
			set { msNewName = value; }
		}

		public string HelpFileName
		{
			get { return msHelpFileName; }
			set { msHelpFileName = value; }
		}

		public string HelpPage
		{
			get { return msHelpPage; }
			set { msHelpPage = value; }
		}

		public override string getHelpContextId()
		{
			return msHelpPage;
		}

		public override void getHelpPage(ref string helpFileName, ref string helpPage)
		{
			helpFileName = msHelpFileName;
			helpPage = msHelpPage;
		}

		private new void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogDuplicate));
			this.mLblName = new System.Windows.Forms.Label();
			this.mTextBoxName = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.mLblName, "mLblName");
			this.mLblName.Name = "mLblName";
			resources.ApplyResources(this.mTextBoxName, "mTextBoxName");
			this.mTextBoxName.Name = "mTextBoxName";
			this.mTextBoxName.TextChanged += new System.EventHandler(this.mTextBoxName_TextChanged);
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new System.EventHandler(this.mButtonOK_Click);
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.mTextBoxName);
			this.Controls.Add(this.mLblName);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrxUiDialogDuplicate";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrxUiDialogDuplicate_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void mButtonOK_Click(object sender, EventArgs e)
		{
			mOkClicked = true;
			// Trimmed here, so the check in FormClosing sees the name without surrounding spaces.
			msNewName = mTextBoxName.Text.Trim();
		}

		/// <summary>
		/// Only a close through OK is checked: a name in use keeps the dialog open with a message.
		/// </summary>
		private void BrxUiDialogDuplicate_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (mOkClicked)
			{
				using (BrxDataValidationCharFilter filter = new BrxDataValidationCharFilter())
				{
					// Unlike the rename dialog, kAllChars is used here; the filter also gets the
					// taken names and the case rule.
					filter.Type = BrxDataValidationCharFilter.EType.kAllChars;
					filter.ForbiddenTexts = mNames;
					filter.CaseSensitive = mbCaseSensitive;
					object temp = null;
					ResultStatus res = filter.validate(msNewName, null, null, ref temp);
					if (res != ResultStatus.kOk)
					{
						BrxTaskDlgResult result = new BrxTaskDlgResult();
						// There is no range to report, so both bounds are null and the range type
						// is kDontCare.
						result.toString(res, null, null, ValidationRangeType.kDontCare);
						BrxUiManagerBase.instanceBase().showTaskDialog_InstructionContent(BrxUiManagerBase.instanceBase().getCurrentDialog(), result.Title, result.MainInstruction, result.ContentText, TaskDialogButtons.kOk);
						// Cancelling the close keeps the dialog open; NewName still holds the
						// rejected text until OK is clicked again.
						e.Cancel = true;
					}
					// Cleared on every check, so a later close through Cancel or the title bar is
					// not validated.
					mOkClicked = false;
				}
			}
		}

		private void mTextBoxName_TextChanged(object sender, EventArgs e)
		{
			// A name made only of spaces keeps OK disabled.
			OK.Enabled = !string.IsNullOrEmpty(mTextBoxName.Text.Replace(" ", ""));
		}
	}
}
