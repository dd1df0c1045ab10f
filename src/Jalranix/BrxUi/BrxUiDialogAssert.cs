/*
 * Shows a modal assert dialog with a read-only message box and five buttons, and reports which
 * button closed it as an EResult. showDialog resolves the owner window once via checkHandle,
 * resets the result to kIgnore, joins the message and detail text, and blocks in ShowDialog. Each
 * button handler sets mResult and closes the form, and showDialog then returns that value.
 * BrxUiRevitWindowWrapper only carries a raw window handle, so that it can be passed as the dialog
 * owner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Diagnostics;

//jalranix usings
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxUi
{
	#region Wrapper class revitwindow
	/// <summary>
	/// Summary description for RevitWindow.
	/// </summary>
	public class BrxUiRevitWindowWrapper : IWin32Window
	{
		public BrxUiRevitWindowWrapper(IntPtr handle)
		{
			this._hwnd = handle;
		}

		public virtual IntPtr Handle
		{
			get
			{
				return this._hwnd;
			}
		}

		private IntPtr _hwnd;
	}
	#endregion

	#region BrxUiDialogAssert
    public partial class BrxUiDialogAssert : System.Windows.Forms.Form
    {
		#region buttons
		private System.Windows.Forms.Button mButtonIgnore;
		private System.Windows.Forms.Button mButtonIgnoreAlways;
		private System.Windows.Forms.Button mButtonIgnoreAll;
		private System.Windows.Forms.Button mButtonAbort;
		private System.Windows.Forms.Button mButtonDebug;
		#endregion

		private System.Windows.Forms.TextBox mTextBox;

		private System.ComponentModel.Container components = null;

		private IntPtr mRevitWindowHandle;
		private BrxUiRevitWindowWrapper mRevitWindowWrapper;
		
		public enum EResult
		{
			kIgnore = 0,
			kIgnoreAlways = 1,
			kIgnoreAll = 2,
			kAbort = 3,
			kDebug = 4
		};

		private EResult mResult;

		/// <summary>
		/// If InitializeComponent throws, the finally disposes the partly built form before the
		/// exception propagates.
		/// </summary>
		public BrxUiDialogAssert()
		{
			//
			// Required for Windows Form Designer support
			//
			bool bConstructed = false;
			try
			{
				InitializeComponent();

				//! reset data members
				mRevitWindowHandle = IntPtr.Zero;
				mRevitWindowWrapper = null;

				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					//! cleanup allocated
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void cleanUp()
		{
			if (components != null)
				components.Dispose();
			GC.KeepAlive(this);
		}
		 
		public EResult showDialog(string message, string detailMessage)
		{
			string display = string.Empty;

			checkHandle();

			// The result is reset before each showing, so closing with the title-bar button yields
			// kIgnore unless a button set something else.
			mResult = EResult.kIgnore;

			//! compose the dialog message
			if (!string.IsNullOrEmpty(message))
			{
				display = message;
			}
			// Example: "A" and "B" give "A", a newline, then "B"; an empty message with "B" gives
			// just "B", with no leading newline.
			if (!string.IsNullOrEmpty(detailMessage))
			{
				if (display.Length > 0)
				{
					display += System.Environment.NewLine;
				}
				display += detailMessage;
			}

			//! set dialog message
			mTextBox.Text = display;

			//! replace place holders
			Text = BrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(Text);

			//! open dialog and return result
			base.ShowDialog(this.mRevitWindowWrapper);
			return mResult;
		}
		/// <summary>
		/// Finds the host's main window once, as the owner of the dialog; without a titled main
		/// window the owner handle is zero.
		/// </summary>
		private void checkHandle()
		{
			// The wrapper is cached after the first call, so later dialogs keep the same owner
			// handle even if the process's main window changes.
			if (mRevitWindowWrapper != null)
				return;
			Process currentProcess = Process.GetCurrentProcess();
			// Refresh discards the cached process information so the title is read again; if it is
			// still empty, the owner handle is zero.
			if (String.IsNullOrEmpty(currentProcess.MainWindowTitle))
				currentProcess.Refresh();
			mRevitWindowHandle = String.IsNullOrEmpty(currentProcess.MainWindowTitle) ? IntPtr.Zero : currentProcess.MainWindowHandle;
			mRevitWindowWrapper = new BrxUiRevitWindowWrapper(mRevitWindowHandle);
		}

		private void BrxUiDialogAssert_Load(object sender, System.EventArgs e)
		{
		}

		private void BrxUiDialogAssert_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mButtonIgnore = new System.Windows.Forms.Button();
			this.mButtonIgnoreAlways = new System.Windows.Forms.Button();
			this.mButtonIgnoreAll = new System.Windows.Forms.Button();
			this.mButtonAbort = new System.Windows.Forms.Button();
			this.mButtonDebug = new System.Windows.Forms.Button();
			this.mTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mButtonIgnore
			// 
			this.mButtonIgnore.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mButtonIgnore.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mButtonIgnore.Location = new System.Drawing.Point(17, 181);
			this.mButtonIgnore.Name = "mButtonIgnore";
			this.mButtonIgnore.Size = new System.Drawing.Size(83, 23);
			this.mButtonIgnore.TabIndex = 1;
			this.mButtonIgnore.Text = "&Ignore";
			this.mButtonIgnore.UseVisualStyleBackColor = true;
			this.mButtonIgnore.Click += new System.EventHandler(this.mButtonIgnore_Click);
			// 
			// mButtonIgnoreAlways
			// 
			this.mButtonIgnoreAlways.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mButtonIgnoreAlways.Location = new System.Drawing.Point(106, 181);
			this.mButtonIgnoreAlways.Name = "mButtonIgnoreAlways";
			this.mButtonIgnoreAlways.Size = new System.Drawing.Size(83, 23);
			this.mButtonIgnoreAlways.TabIndex = 2;
			this.mButtonIgnoreAlways.Text = "Ignore A&lways";
			this.mButtonIgnoreAlways.UseVisualStyleBackColor = true;
			this.mButtonIgnoreAlways.Click += new System.EventHandler(this.mButtonIgnoreAlways_Click);
			// 
			// mButtonIgnoreAll
			// 
			this.mButtonIgnoreAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mButtonIgnoreAll.Location = new System.Drawing.Point(195, 181);
			this.mButtonIgnoreAll.Name = "mButtonIgnoreAll";
			this.mButtonIgnoreAll.Size = new System.Drawing.Size(83, 23);
			this.mButtonIgnoreAll.TabIndex = 3;
			this.mButtonIgnoreAll.Text = "Ignore &All";
			this.mButtonIgnoreAll.UseVisualStyleBackColor = true;
			this.mButtonIgnoreAll.Click += new System.EventHandler(this.mButtonIgnoreAll_Click);
			// 
			// mButtonAbort
			// 
			this.mButtonAbort.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mButtonAbort.Location = new System.Drawing.Point(284, 181);
			this.mButtonAbort.Name = "mButtonAbort";
			this.mButtonAbort.Size = new System.Drawing.Size(83, 23);
			this.mButtonAbort.TabIndex = 4;
			this.mButtonAbort.Text = "A&bort";
			this.mButtonAbort.UseVisualStyleBackColor = true;
			this.mButtonAbort.Click += new System.EventHandler(this.mButtonAbort_Click);
			// 
			// mButtonDebug
			// 
			this.mButtonDebug.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mButtonDebug.Location = new System.Drawing.Point(373, 181);
			this.mButtonDebug.Name = "mButtonDebug";
			this.mButtonDebug.Size = new System.Drawing.Size(83, 23);
			this.mButtonDebug.TabIndex = 5;
			this.mButtonDebug.Text = "&Debug";
			this.mButtonDebug.UseVisualStyleBackColor = true;
			this.mButtonDebug.Click += new System.EventHandler(this.mButtonDebug_Click);
			// 
			// mTextBox
			// 
			this.mTextBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this.mTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.mTextBox.Location = new System.Drawing.Point(13, 12);
			this.mTextBox.Multiline = true;
			this.mTextBox.Name = "mTextBox";
			this.mTextBox.ReadOnly = true;
			this.mTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.mTextBox.Size = new System.Drawing.Size(447, 156);
			this.mTextBox.TabIndex = 6;
			// 
			// BrxUiDialogAssert
			// 
			this.AcceptButton = this.mButtonIgnore;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mButtonIgnore;
			this.ClientSize = new System.Drawing.Size(472, 216);
			this.Controls.Add(this.mTextBox);
			this.Controls.Add(this.mButtonDebug);
			this.Controls.Add(this.mButtonAbort);
			this.Controls.Add(this.mButtonIgnoreAll);
			this.Controls.Add(this.mButtonIgnoreAlways);
			this.Controls.Add(this.mButtonIgnore);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(480, 250);
			this.Name = "BrxUiDialogAssert";
			this.ShowIcon = false;
			this.Text = "{MODULE} - Dialog Assert";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrxUiDialogAssert_FormClosing);
			this.Load += new System.EventHandler(this.BrxUiDialogAssert_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        #region button event handler
        /// <summary>
        /// Also reached through Enter and Escape, since this button is both AcceptButton and
        /// CancelButton.
        /// </summary>
        private void mButtonIgnore_Click(object sender, System.EventArgs e)
		{
			mResult = EResult.kIgnore;
			Close();
		}

		private void mButtonIgnoreAlways_Click(object sender, System.EventArgs e)
		{
			mResult = EResult.kIgnoreAlways;
			Close();
		}

		private void mButtonIgnoreAll_Click(object sender, System.EventArgs e)
		{
			mResult = EResult.kIgnoreAll;
			Close();
		}

		private void mButtonAbort_Click(object sender, System.EventArgs e)
		{
			mResult = EResult.kAbort;
			Close();
			// Besides closing this dialog, this asks WinForms to close all forms and end the
			// message loops on all threads.
			Application.Exit();
			GC.KeepAlive(this);
		}

		private void mButtonDebug_Click(object sender, System.EventArgs e)
		{
			mResult = EResult.kDebug;
			Close();
		}
		#endregion

		/// <summary>
		/// cleanUp disposes the designer components container before base disposal, which the
		/// finally runs even after the early return.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					cleanUp();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}


	}
	#endregion
}
