/*
 * Shows a rename dialog with the current name read-only and an editable new name. OK is enabled
 * only while the new text holds something other than spaces. Clicking OK stores the text in
 * msNewName and marks the click. The closing handler then validates the name with a character
 * filter built from the names array and the case-sensitivity flag. A failed check shows a task
 * dialog and cancels the close so the user can correct the name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;


namespace Jalranix.RrxUi
{
// Summary:
//     Provides a dialog for editing text property.
	public class RrxUiDialogRename : RrxUiDialog {
		private System.Windows.Forms.Label mLblOldName;
		private System.Windows.Forms.TextBox mTextBoxOldName;
		private System.Windows.Forms.TextBox mTextBoxName;
		private System.Windows.Forms.Label mLblNewName;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.ComponentModel.Container components;
		private string msNewName;
		/// <summary>
		/// Passed to the validation filter together with the case flag when the name is checked on
		/// close.
		/// </summary>
		private RrxArray mNames;
		/// <summary>
		/// Tells an OK-triggered close apart from Cancel or the window's close box, so only OK
		/// closes are validated.
		/// </summary>
		private bool mOkClicked;
		private bool mbCaseSensitive;
		private string msHelpPage;
		
		#region Construction/Destruction
		void dy() {
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		
		public RrxUiDialogRename(string newName, RrxArray names, bool bCaseSensitive, RrxIFormatQuantityData prompt, RrxIHelpExecutor helpExecutor):base("RenameDialog", prompt, helpExecutor) {
			try {
				//
				// Required for Windows Form Designer support
				//
				msNewName = newName;
				mNames = names;
				mbCaseSensitive = bCaseSensitive;
				// Controls exist only after this call, so validation setup and the text
				// assignments must come after it.
				InitializeComponent();
				initValidation(this.OK, this.Cancel, null);
				
				mTextBoxName.Text = msNewName;
				mTextBoxOldName.Text = msNewName;
				msHelpPage = null;
				mOkClicked = false;
				
				// Called directly so that the OK button's state matches the initial text even when
				// assigning the text raised no change event.
				mTextBoxName_TextChanged(null, null);
			}
			// NOTE: in case of exception destroy window if necessary
			catch (Exception) {
				// Releases the partly built window before the exception propagates.
				base.Dispose(true);
				throw;
			}
		}
		#endregion

		#region Properties and access methods
		public string NewName
		{
			set { msNewName = value; }
			get { return msNewName; }
		}
		
		public string HelpPage
		{
			set { msHelpPage = value; }
			get { return msHelpPage; }
		}
		#endregion
		
		#region Overridables methods
		public override string getHelpContextId() {
			return msHelpPage;
		}
		#endregion

		#region Windows Form Designer generated code
		void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogRename));
			this.mLblOldName = new System.Windows.Forms.Label();
			this.mTextBoxOldName = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.mTextBoxName = new System.Windows.Forms.TextBox();
			this.mLblNewName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mLblOldName
			// 
			resources.ApplyResources(this.mLblOldName, "mLblOldName");
			this.mLblOldName.Name = "mLblOldName";
			// 
			// mTextBoxOldName
			// 
			resources.ApplyResources(this.mTextBoxOldName, "mTextBoxOldName");
			this.mTextBoxOldName.Name = "mTextBoxOldName";
			this.mTextBoxOldName.ReadOnly = true;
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
			// mTextBoxName
			// 
			resources.ApplyResources(this.mTextBoxName, "mTextBoxName");
			this.mTextBoxName.Name = "mTextBoxName";
			this.mTextBoxName.TextChanged += new System.EventHandler(this.mTextBoxName_TextChanged);
			// 
			// mLblNewName
			// 
			resources.ApplyResources(this.mLblNewName, "mLblNewName");
			this.mLblNewName.Name = "mLblNewName";
			// 
			// RrxUiDialogRename
			// 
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
			this.Name = "RrxUiDialogRename";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RrxUiDialogRename_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
			buttonsAlignment();
		}
		
		void buttonsAlignment() {
			Rectangle rClient = this.ClientRectangle;
			
			int bottom = this.mTextBoxName.Bottom;
			// Centres the buttons between the new-name box and the client bottom. For example, box
			// bottom 60, client bottom 120 and button height 24 give (120 + 60) / 2 - 12 = 78.
			int btnTop = (rClient.Bottom + bottom)/2 - this.Cancel.Height / 2;
			this.Cancel.Top = btnTop;
			this.OK.Top = btnTop;
			GC.KeepAlive(this);
		}
		#endregion

		#region Event Handlers
		private void mButtonOK_Click(object sender, System.EventArgs e) {
			mOkClicked = true;
			msNewName = this.mTextBoxName.Text;
			GC.KeepAlive(this);
		}
		
		private void RrxUiDialogRename_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			// The flag is cleared after every check, so a later close through Cancel is not
			// validated again.
			if (mOkClicked) {
				object newText = null; /**< will be converted to value type defined by edit type */
				ResultStatus status;
				
				using (RrxDataValidationCharFilter filter = new RrxDataValidationCharFilter(RrxDataValidationCharFilter.EType.kAllExceptSpecial, this.mNames)) {
					
					filter.CaseSensitive = this.mbCaseSensitive;
					
					status = filter.validate(msNewName, ref newText);
					
					if (status != ResultStatus.kOk) {
						RrxTaskDlgResult dlgResult = new RrxTaskDlgResult();
						
						// get message for status
						dlgResult.toString(status, null, null, ValidationRangeType.kDontCare);
						// let some one perform dialog handling.
						RrxUiManagerBase.instanceBase().showTaskDialog_InstructionContent(RrxUiManagerBase.instanceBase().getCurrentDialog(), dlgResult.Title, dlgResult.MainInstruction, dlgResult.ContentText, TaskDialogButtons.kOk);
						
						// Cancelling the close keeps the dialog open, and msNewName holds the
						// rejected text until OK is clicked again.
						e.Cancel = true;
					}
					mOkClicked = false;
				}
			}
		}
		private void mTextBoxName_TextChanged(object sender, System.EventArgs e) {
			// Only space characters are removed before the check: "   " disables OK, while "a b"
			// or a tab enables it.
			this.OK.Enabled = ! string.IsNullOrEmpty(this.mTextBoxName.Text.Replace(" ", ""));
			GC.KeepAlive(this);
		}
		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The base disposal runs in a finally, so the window is released even if the component
			// cleanup throws.
			try {
				if( disposing ) {
					this.dy();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
		
	}
}
