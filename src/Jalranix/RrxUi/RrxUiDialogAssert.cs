using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Jalranix.RrxUi {
   ///<summary>
   ///RrxUiRevitWindowWrapper implements the IWin32Window interface to provide 
   /// a simple way to set a the parent of a dialog that is expecting an
   /// IWin32WIndow 
   /// </summary>
   public class RrxUiRevitWindowWrapper: IWin32Window {
      /// <summary>
      /// Zero is kept as is, so a wrapper may carry no window.
      /// </summary>
      private IntPtr _hwnd;
      /// <summary>
      /// Initializes a new instance of the <see cref="RrxUiRevitWindowWrapper" /> class.
      /// </summary>
      /// <param name="handle">The handle.</param>
      public RrxUiRevitWindowWrapper(IntPtr handle) {
         _hwnd = handle;
      }

      /// <summary>
      /// Gets the handle to the window represented by the implementer.
      /// </summary>
      /// <returns> A handle to the window represented by the implementer.
      /// </returns>
      public virtual IntPtr Handle {
         get {
            return _hwnd;
         }
      }
   }

   ///<summary>
   /// RrxDialogAssert is a custom Assert dialog providing the user five
   /// options upon encountering a phase appropriate assertions, include:
   /// Ignore, Ignore Always, Ignore All, Abort and Debug.
   /// User selection will be returned as the enum EResult.
   /// </summary>
   public partial class RrxUiDialogAssert : System.Windows.Forms.Form {
      /// <summary>
      /// Internal enum for tracking internal responses
      /// </summary>
      public enum EResult {
         /// <summary>
         /// User clicked Ignore
         /// </summary>
         kIgnore = 0x0,
         /// <summary>
         /// User clicked Ignore Always
         /// </summary>
         kIgnoreAlways,
         /// <summary>
         /// User clicked Ignore All
         /// </summary>
         kIgnoreAll,
         kAbort,
         kDebug
      }

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components;

      private EResult mResult = EResult.kIgnore;

      private System.Windows.Forms.Button mButtonIgnore;
      private System.Windows.Forms.Button mButtonIgnoreAlways;
      private System.Windows.Forms.Button mButtonIgnoreAll;
      private System.Windows.Forms.Button mButtonAbort;
      private System.Windows.Forms.Button mButtonDebug;
      private System.Windows.Forms.TextBox mTextBox;

      private IntPtr mRevitWindowHandle;
      private RrxUiRevitWindowWrapper mRevitWindowWrapper;

      /// <summary>
      /// Initializes a new instance of the RrxUiDialogAssert class.
      /// </summary>
      public RrxUiDialogAssert() {
         // Any failure disposes the partly built form before rethrowing, so no window resources
         // are left behind.
         try {
            InitializeComponent();
            Process currentProcess = Process.GetCurrentProcess();
            if (currentProcess == null) {
               return;
            }
            // An empty title is retried after Refresh, because Process caches main-window data
            // from when it was first read.
            if (String.IsNullOrEmpty(currentProcess.MainWindowTitle)) {
               Process oProcess = Process.GetCurrentProcess();
               if (oProcess == null) {
                  return;
               }
               oProcess.Refresh();
               if (String.IsNullOrEmpty(oProcess.MainWindowTitle)) {
                  // If there is still no titled main window, the dialog is shown with a zero owner
                  // handle.
                  mRevitWindowHandle = IntPtr.Zero;
               }
               else {
                  mRevitWindowHandle = oProcess.MainWindowHandle;
               }
            }
            else {
               mRevitWindowHandle = currentProcess.MainWindowHandle;
            }
            // After an early return this stays null, and ShowDialog then runs without an owner
            // window.
            mRevitWindowWrapper = new RrxUiRevitWindowWrapper(mRevitWindowHandle);
         }
         catch {
            Dispose();
            throw;
         }
      }

      /// <summary>
      /// Cleans up after us
      /// </summary>
      /// <param name="disposing">bool value corresponding to whether this method is being called from Dispose or
      /// the finalizer</param>
      protected override void Dispose(bool disposing) {
         try {
            if (disposing) {
               if (components != null) {
                  components.Dispose();
               }
            }
         }
         finally {
            base.Dispose(disposing);
         }
      }

      /// <summary>
      /// Method to finalize the dialog instantiation and display it.
      /// Returns the user's selection.
      /// </summary>
      /// <param name="message">String containing basic message details.</param>
      /// <param name="detailMessage">String containing further details.</param>
      /// <returns>Dialog result as internal enum EResult.</returns>
      public EResult showDialog(string message, string detailMessage) {
         string output = string.Empty;
         // Reset on every call so a result from an earlier showing never leaks through. Closing by
         // the title bar then returns kIgnore.
         mResult = EResult.kIgnore;

         if (!string.IsNullOrEmpty(message)) {
            output = message;
         }
         if (!String.IsNullOrEmpty(detailMessage)) {
            // The newline is added only when both parts are present, so a lone message or detail
            // has no blank line. Both empty gives an empty text box.
            if (output.Length > 0) {
               output = output + System.Environment.NewLine;
            }
            output = output + detailMessage;
         }
         mTextBox.Text = output;
         // Blocks until a button handler or the window itself closes the form.
         this.ShowDialog(mRevitWindowWrapper);

         // Only the button handlers set mResult, so this is whatever was last clicked, or kIgnore.
         return mResult;
      }

      /// <summary>
      /// C# Form field initialization.  Don't touch this.
      /// </summary>
      private void InitializeComponent() {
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
         this.mButtonIgnore.Anchor = AnchorStyles.Bottom;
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
         this.mButtonIgnoreAlways.Anchor = AnchorStyles.Bottom;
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
         this.mButtonIgnoreAll.Anchor = AnchorStyles.Bottom;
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
         this.mButtonAbort.Anchor = AnchorStyles.Bottom;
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
         this.mButtonDebug.Anchor = AnchorStyles.Bottom;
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
         this.mTextBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
         this.mTextBox.BackColor = System.Drawing.SystemColors.Window;
         this.mTextBox.Location = new System.Drawing.Point(13, 12);
         this.mTextBox.Multiline = true;
         this.mTextBox.Name = "mTextBox";
         this.mTextBox.ReadOnly = true;
         this.mTextBox.ScrollBars = ScrollBars.Both;
         this.mTextBox.Size = new System.Drawing.Size(447, 156);
         this.mTextBox.TabIndex = 6;
         // 
         // RrxUiDialogAssert
         // 
         this.AcceptButton = this.mButtonIgnore;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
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
         this.Name = "RrxUiDialogAssert";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.Text = "Dialog Assert";
         this.Load += new System.EventHandler(this.RrxUiDialogAssert_Load);
         this.FormClosing += new FormClosingEventHandler(this.RrxUiDialogAssert_FormClosing);
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      /// <summary>
      /// User hit Ignore
      /// </summary>
      private void mButtonIgnore_Click(object sender, EventArgs e) {
         mResult = EResult.kIgnore;
         Close();
      }

      /// <summary>
      /// User hit Ignore Always
      /// </summary>
      private void mButtonIgnoreAlways_Click(object sender, EventArgs e) {
         mResult = EResult.kIgnoreAlways;
         Close();
      }

      /// <summary>
      /// User hit Ignore All
      /// </summary>
      private void mButtonIgnoreAll_Click(object sender, EventArgs e) {
         mResult = EResult.kIgnoreAll;
         Close();
      }

      /// <summary>
      /// User hit Abort
      /// </summary>
      private void mButtonAbort_Click(object sender, EventArgs e) {
         // Close runs before Application.Exit. This handler sets mResult to kAbort first.
         mResult = EResult.kAbort;
         Close();
         Application.Exit();
      }

      /// <summary>
      /// User hit Debug
      /// </summary>
      private void mButtonDebug_Click(object sender, EventArgs e) {
         mResult = EResult.kDebug;
         Close();
      }
   }
}
