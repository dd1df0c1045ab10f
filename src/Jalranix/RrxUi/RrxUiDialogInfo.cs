using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

using Jalranix.RrxEnums;
using Jalranix.RrxDiagnosis;

using Jalranix.RrxData;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Dialog listing informational messages.
    /// </summary>
    public class RrxUiDialogInfo : System.Windows.Forms.Form
    {
        /// <summary>
        /// Window that collects progress messages, shown on its own thread.
        /// </summary>
        public string msMessage;

        private static RrxUiDialogInfo mDialog = null;
        private static Thread mThread = null;
        private static readonly object mLock = new object();

        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Label label1;
        private delegate void delegateAddMessage();


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        private readonly List <string> mMessageStack;

        public RrxUiDialogInfo()
        {
            mMessageStack = new List<string>();
            
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void cleanup()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Entry point from any thread. The first call starts the dialog on a new thread and waits
        /// 100 ms for it to be created. If the dialog is still null after that wait, the message is
        /// dropped.
        /// </summary>
        public static void addMessage(string str)
        {
            if (str == null) return;

            RrxUiDialogInfo dialog;
            lock (mLock)
            {
                if (mDialog == null)
                {
                    mThread = new Thread(createDialog);
                    mThread.Start();
                    // createDialog assigns mDialog before ShowDialog, so after the wait mDialog can
                    // already be set while its window handle is not yet created.
                    Thread.Sleep(100);
                }
                dialog = mDialog;
            }
            if (dialog != null)
            {
                // The message is queued from the caller's thread. The list is then moved into the
                // list box on the dialog's UI thread through Invoke.
                lock (dialog.mMessageStack)
                {
                    dialog.mMessageStack.Add(str);
                }
                if (dialog.InvokeRequired)
                {
                    // Invoke blocks the caller until the dialog thread has added the queued
                    // messages.
                    dialog.Invoke(new delegateAddMessage(dialog.addMessage));
                }
                else
                {
                    dialog.addMessage();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. It moves every queued message into the list box and then empties
        /// the queue.
        /// </summary>
        private void addMessage()
        {
            lock (mMessageStack)
            {
                int counter = 0;
                int stackSize = mMessageStack.Count;

                while (counter < stackSize)
                {
                    listBox1.Items.Add(mMessageStack[counter]);
                    counter++;
                }

                mMessageStack.Clear();
            }
        }


        public static void createDialog()
        {
            RrxUiDialogInfo dialog = new RrxUiDialogInfo();
            mDialog = dialog;
            // ShowDialog runs this thread's message loop until the window closes. mDialog is
            // reset on close, so a later message opens a new dialog.
            dialog.ShowDialog();
            lock (mLock)
            {
                if (mDialog == dialog)
                {
                    mDialog = null;
                }
            }
            dialog.Dispose();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(12, 35);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(538, 290);
            this.listBox1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Details";
            // 
            // RrxUiDialogInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(562, 342);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox1);
            this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(578, 380);
            this.Name = "RrxUiDialogInfo";
            this.Text = "Revit Calculation Working Client";
            this.Load += new System.EventHandler(this.RbiInfoDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion


        private void RbiInfoDialog_Load(object sender, EventArgs e)
        {

        }

        #region IDisposable Support

        /// <summary>
        /// Releases unmanaged and optionally - managed resources
        /// </summary>
        /// <param name="disposing">Dispose managed resources (true) or not (false)</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion


    }
}
