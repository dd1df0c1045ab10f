/*
 * Asks for a name for a copy and keeps the dialog open until that name passes validation. The
 * constructor seeds the text box with RrxUtilDb.getNextNumberedText applied to the given name and
 * existing names. Typing enables OK only for text with non-space characters. The OK click stores
 * the trimmed text and raises a flag. FormClosing then checks the name with a character filter
 * built from the existing names and the case setting, and cancels the close if the check fails.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;
using RrxDataMgrs = Jalranix.RrxDataManagers;
using RrxEnums = Jalranix.RrxEnums;
using System.Drawing;

namespace Jalranix.RrxUi
{
	public class RrxUiDialogDuplicate : RrxUiDialog
	{
		private System.Windows.Forms.Label mLblName;
		private System.Windows.Forms.TextBox mTextBoxName;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.ComponentModel.Container components;
		private string msNewName;
		private Jalranix.RrxUtils.RrxArray mNames;
		private bool mOkClicked;
		private bool mbCaseSensitive;

		private string msHelpPage;

		public RrxUiDialogDuplicate(string newName,
									Jalranix.RrxUtils.RrxArray names,
									bool bCaseSensitive,
									RrxIFormatQuantityData prompt,
									RrxIHelpExecutor helpExecutor) :
			base("DuplicateDialog", prompt, helpExecutor)
		{
			// Stays false if any step throws, so the finally block disposes the half-built form;
			// it becomes true only as the last step.
			bool bDisposeOverride = false;			// kinda RAII...
			try
			{
				msNewName = RrxUtilDb.getNextNumberedText(newName, names, 2);
				InitializeComponent();
				// Needs InitializeComponent first, because OK and Cancel are created there.
				initValidation(OK, Cancel, null);

				mTextBoxName.Text = msNewName;
				mNames = names;
				mbCaseSensitive = bCaseSensitive;

				msHelpPage = null;

				bDisposeOverride = true;
			}
			finally
			{
				// dispose if an exception is thrown
				if (!bDisposeOverride)
					base.Dispose(true);
			}
		}

		public string NewName {
			get {
				return msNewName;
			}
			set {
				msNewName = value;
			}
		}
		public string HelpPage {
			get {
				return msHelpPage;
			}
			set {
				msHelpPage = value;
			}
		}

		public override string getHelpContextId()
		{
			return msHelpPage;
		}

		private void disposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		/**
		 * @region Windows Form Designer generated code
		 */
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogDuplicate));
			this.mLblName = new System.Windows.Forms.Label();
			this.mTextBoxName = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mLblName
			// 
			resources.ApplyResources(this.mLblName, "mLblName");
			this.mLblName.Name = "mLblName";
			// 
			// mTextBoxName
			// 
			resources.ApplyResources(this.mTextBoxName, "mTextBoxName");
			this.mTextBoxName.Name = "mTextBoxName";
			this.mTextBoxName.TextChanged += new System.EventHandler(this.mTextBoxName_TextChanged);
			// 
			// OK
			// 
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new System.EventHandler(this.mButtonOK_Click);
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// RrxUiDialogDuplicate
			// 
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
			this.Name = "RrxUiDialogDuplicate";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RrxUiDialogDuplicate_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
			buttonsAlignment();
		}

		private void buttonsAlignment()
		{
			System.Drawing.Rectangle rc = ClientRectangle;
			int ctrlTop = mTextBoxName.Bottom;

			// Centres the buttons vertically between the text box bottom and the client bottom;
			// e.g. bottoms 40 and 100 with button height 24 give (140/2) - 12 = 58.
			int okCancelTop = (rc.Bottom + ctrlTop) / 2
				- Cancel.Height / 2;
			Cancel.Top = okCancelTop;
			OK.Top = okCancelTop;
		}
		// @}

		private void mButtonOK_Click(object sender, EventArgs e)
		{
			// The flag tells FormClosing that this close came from OK, so Cancel or closing the
			// window skips validation.
			mOkClicked = true;
			msNewName = mTextBoxName.Text.Trim();
		}

		private void RrxUiDialogDuplicate_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (mOkClicked)
			{
				using (RrxDataValidationCharFilter filter = new RrxDataValidationCharFilter(RrxDataValidationCharFilter.EType.kAllChars, mNames))
				{
					filter.CaseSensitive = mbCaseSensitive;
					object temp = null;
					RrxEnums.ResultStatus res = filter.validate(msNewName, ref temp);
					// we should NOT close the dialog if the name get out of range...
					if (res != RrxEnums.ResultStatus.kOk)
					// "fail" -> message
					{
						RrxTaskDlgResult result = new RrxTaskDlgResult();
						result.toString(res, null, null, RrxEnums.ValidationRangeType.kDontCare);
						RrxUiManagerBase.instanceBase().showTaskDialog_InstructionContent(RrxUiManagerBase.instanceBase().getCurrentDialog(), result.Title, result.MainInstruction, result.ContentText, RrxEnums.TaskDialogButtons.kOk);
						// Stops the close, so the user's text stays in place for correction.
						e.Cancel = true;
					}
					// Reset so a later close by other means is not validated; the next OK click
					// sets it again.
					mOkClicked = false;
				}
			}
		}

		private void mTextBoxName_TextChanged(object sender, EventArgs e)
		{
			// Only spaces are removed, so "   " counts as empty and disables OK, while a tab does
			// not.
			bool bEmptyText = string.IsNullOrEmpty(mTextBoxName.Text.Replace(" ", ""));
			OK.Enabled = bEmptyText ? false : true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					disposeComponents();
				}
				finally
				{
					// Runs in finally so the base form is released even if disposing the
					// components throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

	}
}
