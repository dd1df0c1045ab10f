using System;
using System.Windows.Forms;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// Asks for a new name of a type; the name must not be one of names.
	/// </summary>
	public class BrxUiDialogRename : BrxUiDialog
	{
		private System.Windows.Forms.Label mLblOldName;
		private System.Windows.Forms.TextBox mTextBoxOldName;
		private System.Windows.Forms.TextBox mTextBoxName;
		private System.Windows.Forms.Label mLblNewName;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private string msNewName;
		private BrxArray mNames;
		private bool mOkClicked;
		private bool mbCaseSensitive;
		private string msHelpFileName;
		private string msHelpPage;

		public BrxUiDialogRename(string newName, BrxArray names, bool bCaseSensitive, BrxIFormatQuantityData prompt)
			: base("RenameDialog", prompt)
		{
			try
			{
				// These are stored before the controls exist; the closing check reads mNames and
				// mbCaseSensitive.
				msNewName = newName;
				mNames = names;
				mbCaseSensitive = bCaseSensitive;
				InitializeComponent();
				initValidation(this.OK, this.Cancel, null);

				// If newName is null or empty, the text does not change and TextChanged is not
				// raised, hence the direct call below.
				mTextBoxName.Text = msNewName;
				// The read-only box keeps showing the starting name while the new one is edited.
				mTextBoxOldName.Text = msNewName;
				// Runs the handler once so OK starts in the right state for the initial name.
				mTextBoxName_TextChanged(null, null);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogRename));
			this.mLblOldName = new System.Windows.Forms.Label();
			this.mTextBoxOldName = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.mTextBoxName = new System.Windows.Forms.TextBox();
			this.mLblNewName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			resources.ApplyResources(this.mLblOldName, "mLblOldName");
			this.mLblOldName.Name = "mLblOldName";
			resources.ApplyResources(this.mTextBoxOldName, "mTextBoxOldName");
			this.mTextBoxOldName.Name = "mTextBoxOldName";
			this.mTextBoxOldName.ReadOnly = true;
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new System.EventHandler(this.mButtonOK_Click);
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.mTextBoxName, "mTextBoxName");
			this.mTextBoxName.Name = "mTextBoxName";
			this.mTextBoxName.TextChanged += new System.EventHandler(this.mTextBoxName_TextChanged);
			resources.ApplyResources(this.mLblNewName, "mLblNewName");
			this.mLblNewName.Name = "mLblNewName";
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.mTextBoxName);
			this.Controls.Add(this.mLblNewName);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.mTextBoxOldName);
			this.Controls.Add(this.mLblOldName);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrxUiDialogRename";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrxUiDialogRename_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void mButtonOK_Click(object sender, EventArgs e)
		{
			mOkClicked = true;
			// Not trimmed, unlike the duplicate dialog: surrounding spaces reach the filter and
			// stay in NewName.
			msNewName = this.mTextBoxName.Text;
		}

		/// <summary>
		/// Only a close through OK is checked: forbidden characters or a name in use keep the
		/// dialog open with a message.
		/// </summary>
		private void BrxUiDialogRename_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (mOkClicked)
			{
				using (BrxDataValidationCharFilter filter = new BrxDataValidationCharFilter())
				{
					// Special characters are rejected here as well; BrxTaskDlgResult shows the
					// resulting kContainsSpecialChars message with empty content text.
					filter.Type = BrxDataValidationCharFilter.EType.kAllExceptSpecial;
					filter.ForbiddenTexts = mNames;
					filter.CaseSensitive = mbCaseSensitive;
					object newText = null;
					ResultStatus status = filter.validate(msNewName, null, null, ref newText);
					if (status != ResultStatus.kOk)
					{
						BrxTaskDlgResult dlgResult = new BrxTaskDlgResult();
						dlgResult.toString(status, null, null, ValidationRangeType.kDontCare);
						BrxUiManagerBase.instanceBase().showTaskDialog_InstructionContent(BrxUiManagerBase.instanceBase().getCurrentDialog(), dlgResult.Title, dlgResult.MainInstruction, dlgResult.ContentText, TaskDialogButtons.kOk);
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
			// Blank or all-space names disable OK.
			this.OK.Enabled = !string.IsNullOrEmpty(this.mTextBoxName.Text.Replace(" ", ""));
		}
	}
}
