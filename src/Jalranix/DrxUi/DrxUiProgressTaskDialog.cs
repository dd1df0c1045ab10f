using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Represents a ( much) modified Taskproggres dialog
    /// </summary>
    public class DrxUiProgressTaskDialog : Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblMessage;
        public System.Windows.Forms.ProgressBar prgBar;
        public System.Windows.Forms.ProgressBar prgBar2;
        private System.Windows.Forms.Label lblMessage2;
        private System.Windows.Forms.Label lblTotalMain;
        private System.Windows.Forms.GroupBox placeHolderMinSize;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The algorithm that should be run, and for which this progress dialog is assigned.
        /// </summary>
        public DrxAlgorithm mAlgorithm = null;
        private EventHandler mStartCalculation = null;
        /// <summary>
        /// A <see cref="bool"/> representing wether the use of the UI is lock or not.
        /// </summary>
        private bool mbUpdateFromUIOnly;
        /// <summary>
        /// A debug form.
        /// </summary>
        private DrxUiTemporaryForm mTempFrm;
        private DateTime oldTime;

        /// <summary>
        /// Constructor for initializing a new <see cref="DrxUiProgressTaskDialog"/>
        /// </summary>  
        /// <param name="title">A <see cref="string"/> representing the title</param>
        /// <param name="message">A <see cref="string"/> representing the chain of returned messages that will appear on the dialog window.</param>
        /// <param name="message2">An additional <see cref="string"/> containing a message similar to <paramref name="message"/>.</param>
        /// <param name="algorithm">A <see cref="DrxAlgorithm"/> representing the algorithm that will utilize this dialog</param>
        public DrxUiProgressTaskDialog(string title, string message, string message2, DrxAlgorithm algorithm)
        {
            bool retOK = false;

            try
            {
                this.mTempFrm = null;
                initialize(title, message, message2);
                mAlgorithm = algorithm;
                mbUpdateFromUIOnly = false;
                retOK = true;
            }
            finally 
            { 
                // If initialize throws, the partly built form is disposed before the exception
                // propagates, so no half-created window handle or control is left behind.
                if (!retOK) 
                    base.Dispose(true); 
            }
        }

        /// <summary>
        /// Constructor for initializing a new <see cref="DrxUiProgressTaskDialog"/>
        /// </summary>
        /// <param name="title">A <see cref="string"/> representing the title</param>
        /// <param name="message">A <see cref="string"/> representing the chain of returned messages that will appear on the dialog window.</param>
        /// <param name="message2">An additional <see cref="string"/> containing a message similar to <paramref name="message"/>.</param>
        /// <param name="bUpdateFromUIOnly">A <see cref="bool"/> representing wether the use of the UI is lock or not.</param>
        public DrxUiProgressTaskDialog(string title, string message, string message2, bool bUpdateFromUIOnly)
        {
            bool retOK = false;

            try
            {
                this.mTempFrm = null;
                initialize(title, message, message2);
                mAlgorithm = null;
                mbUpdateFromUIOnly = bUpdateFromUIOnly;
                retOK = true;
            }
            finally
            {
                if (!retOK)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Constructor for initializing a new <see cref="DrxUiProgressTaskDialog"/>
        /// </summary>
        /// <param name="title">A <see cref="string"/> representing the title</param>
        /// <param name="message">A <see cref="string"/> representing the chain of returned messages that will appear on the dialog window.</param>
        /// <param name="algorithm">A <see cref="DrxAlgorithm"/> representing the algorithm that will utilize this dialog</param>
        public DrxUiProgressTaskDialog(string title, string message, DrxAlgorithm algorithm)
        {
            bool retOK = false;

            try
            {
                this.mTempFrm = null;
                initialize(title, message, "");
                mAlgorithm = algorithm;
                mbUpdateFromUIOnly = false;
                hideSecondaryProgress();
                retOK = true;
            }
            finally
            {
                if (!retOK)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Constructor for initializing a new <see cref="DrxUiProgressTaskDialog"/>
        /// </summary>
        /// <param name="title">A <see cref="string"/> representing the title</param>
        /// <param name="message">A <see cref="string"/> representing the chain of returned messages that will appear on the dialog window.</param>
        /// <param name="bUpdateFromUIOnly">A <see cref="bool"/> representing wether the use of the UI is lock or not.</param>
        public DrxUiProgressTaskDialog(string title, string message, bool bUpdateFromUIOnly)
        {
            bool retOK = false;

            try
            {
                this.mTempFrm = null;
                initialize(title, message, "");
                mAlgorithm = null;
                mbUpdateFromUIOnly = bUpdateFromUIOnly;
                // The dialog is shrunk and the secondary bar hidden only after initialize, because
                // this needs the controls InitializeComponent creates.
                hideSecondaryProgress();
                retOK = true;
            }
            finally
            {
                if (!retOK)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Component clean-up, releasing remaining managed memory resources.
        /// </summary>
        private void releaseComponents()
        {
            if (components != null)
                components.Dispose();
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        /// <returns>true if the dialog box was closed without issues.</returns>
        public bool closeDialog()
        {
            // The dialog is unregistered before closing, so further progress calls no longer find
            // it. FormClosed unregisters it again.
            DrxUiManager.instance().setCurrentProgressDialog(null, false);
            // The main bar is filled before closing, for work that ended before reaching its
            // maximum.
            this.prgBar.Value = this.prgBar.Maximum; //in caz ca nu l-am terminat... deci se intampla
            Close();

            return true;
        }

        /// <summary>
        /// Step up the progress bar of the dialog.
        /// </summary>
        /// <returns>true if works.</returns>
        public bool performStep()
        {
            this.lblMessage.Refresh(); // daca nu, ramane blank cand pornesc
            this.prgBar.PerformStep();
            this.prgBar2.Refresh();
            return true;
        }


        /// <summary>
        /// Refresh the data of a dialog ( also in step 1 )
        /// </summary>
        /// <param name="title">A <see cref="string"/> representing the title</param>
        /// <param name="msg">A <see cref="string"/> representing the message to be displayed</param>
        /// <param name="minVal">An <see cref="int"/> that represents the minimum value for the progress bar</param>
        /// <param name="maxVal">An <see cref="int"/> that represents the maximum value for the progress bar</param>
        /// <param name="position">An <see cref="int"/> that represents the starting position</param>
        /// <returns>true if the data was incumbently refreshed</returns>
        public bool refreshData(string title, string msg, Int32 minVal, Int32 maxVal, Int32 position)
        {
            if (!String.IsNullOrEmpty(title))
                this.Text = title;

            // An empty message keeps the current label text.
            if (!String.IsNullOrEmpty(msg))
                this.lblMessage.Text = msg;
            else this.lblMessage.Text = this.lblMessage.Text;

            this.prgBar.Step = 1;
            // The range is set before Value, because ProgressBar throws
            // ArgumentOutOfRangeException when Value lies outside Minimum..Maximum.
            this.prgBar.Minimum = minVal;
            this.prgBar.Maximum = maxVal;
            this.prgBar.Value = position;

            this.lblMessage.Refresh();
            this.prgBar.Refresh();
            this.lblTotalMain.Refresh();
            return true;
        }


        /// <summary>
        /// Get the value of the step of the progress bar
        /// </summary>
        /// <returns>An <see cref="int"/> representing the current progress bar step</returns>
        public int getPosition()
        {
            return this.prgBar.Value;
        }


        /// <summary>
        /// Getter to the maximum value of the dialogs progress bar. 
        /// </summary>
        /// <returns>An <see cref="int"/> representing the highest value of the progress bar</returns>
        public int getMaxValue()
        {
            return this.prgBar.Maximum;
        }


        /// <summary>
        /// Refresh the secondary data of a dialog ( also in step 1 )
        /// </summary>
        /// <param name="msg">A <see cref="string"/> representing the message to be displayed</param>
        /// <param name="minVal">An <see cref="int"/> that represents the minimum value for the progress bar</param>
        /// <param name="maxVal">An <see cref="int"/> that represents the maximum value for the progress bar</param>
        /// <param name="position">An <see cref="int"/> that represents the starting position</param>
        /// <returns>true if the secondary data was incumbently retrieved</returns>
        public bool refreshSecondaryData( string msg, int minVal, int maxVal, int position)
        {
            DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            // Without a resource manager nothing is changed and false is returned, so the bar
            // keeps its old range.
            if (pResMan == null)
                return false;
            if (!String.IsNullOrEmpty(msg))
                this.lblMessage2.Text = msg;
            else
                this.lblMessage2.Text = pResMan.getString("Progress_EmptySuboperation");
            this.prgBar2.Step = 1;
            this.prgBar2.Minimum = minVal;
            this.prgBar2.Maximum = maxVal;
            this.prgBar2.Value = position;

            this.lblMessage2.Refresh();
            this.prgBar2.Refresh();
            return true;
        }

        /// <summary>
        /// Sets a debug message.
        /// </summary>
        /// <param name="msg">A <see cref="string"/> representing the debug message.</param>
        public void setDebugText(string msg)
        {
        }


        /// <summary>
        /// Set the progress in the secondary bar
        /// </summary>
        /// <param name="position">An <see cref="int"/> containing the position to be set</param>
        /// <param name="bPercent">A <see cref="bool"/> that determines wether the position actually refers to a percentage or a value</param>
        public void setSecondaryPosition(Int32 position, bool bPercent)
        {
            if (bPercent)
            {
                if (position == 100)
                {
                    completeProgressBar(false);
                }
                else
                    this.prgBar2.Value = (int)(this.prgBar2.Maximum * position / 100.0);
            }
            else
            {
                // Positions at or past Maximum fill the bar instead of being assigned, so an
                // oversized value never reaches the Value setter.
                if (position >= this.prgBar2.Maximum)
                    completeProgressBar(false);
                else this.prgBar2.Value = position;
            }
            this.prgBar2.Refresh();
            forceRedraw();
        }

        /// <summary>
        /// Fills the primary or the secondary progress bar of the dialog
        /// </summary>
        /// <param name="bPrimaryProgressBar">A <see cref="bool"/> representing wether the primary progress bar is meant.</param>
        public void completeProgressBar(bool bPrimaryProgressBar)  
        {
            ProgressBar crtBar;
            if (bPrimaryProgressBar)
                crtBar = prgBar;
            else crtBar = prgBar2;
            if (crtBar != null)
            {

                // Resetting the range to 0..1 fills the bar whatever its earlier maximum or
                // position was, without having to know how far the work got.
                crtBar.Minimum = 0;
                crtBar.Maximum = 1;
                crtBar.Value = 1;
            }
        }

        /// <summary>
        /// Get the progress position in a secondary bar.
        /// </summary>
        /// <returns>An <see cref="int"/> representing the position of the progress bar</returns>
        public int getSecondaryPosition()
        {
            return prgBar2.Value;
        }

        /// <summary>
        /// Getter for the length of the progress bar.
        /// </summary>
        /// <returns>An <see cref="int"/> representing the length of the progress bar</returns>
        public int getSecondaryProgressBarLength()
        {
            if (prgBar2 == null)
                return 0;
            // This is the pixel width of the bar, not its Maximum. resetProgressBar2 uses it as
            // the step cap.
            return prgBar2.Size.Width;
        }

        /// <summary>
        /// Step up a secondary progress bar.
        /// </summary>
        /// <returns>A <see cref="bool"/> representing wether the step has succeded</returns>
        public bool performSecondaryStep()
        {
            int val = this.prgBar2.Value;
            this.lblMessage2.Refresh();
            // The value is moved to Maximum and back before stepping. After PerformStep the bar
            // ends at the old value plus Step, exactly as a plain step would.
            this.prgBar2.Value = this.prgBar2.Maximum;
            this.prgBar2.Value = val;
            this.prgBar2.PerformStep();
            this.prgBar2.Refresh();
            forceRedraw();
            return true;
        }

        /// <summary>
        /// The initialization method for a <see cref="DrxUiProgressTaskDialog"/>
        /// </summary>
        /// <param name="title">A <see cref="string"/> representing the title</param>
        /// <param name="message">A <see cref="string"/> representing the chain of returned messages that will appear on the dialog window.</param>
        /// <param name="message2">An additional <see cref="string"/> containing a message similar to <paramref name="message"/>.</param>
        private void initialize(string title, string message, string message2)
        {
            InitializeComponent();

            DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

            // Fonts, colours, texts and the helper form are set only when a resource manager is
            // available. Otherwise the designer defaults stay.
            if (pResMan != null)
            {
                //fontul in dialog...e dictat de ce gaseste
                this.Font = SystemFonts.MessageBoxFont;
                // The labels take the system message-box font family and style at fixed point
                // sizes.
                lblMessage.Font = new Font(SystemFonts.MessageBoxFont.Name, 12.5F, SystemFonts.MessageBoxFont.Style);
                lblMessage2.Font = new Font(SystemFonts.MessageBoxFont.Name, 10.0F, SystemFonts.MessageBoxFont.Style);
                lblTotalMain.Font = new Font(SystemFonts.MessageBoxFont.Name, 10.0F, SystemFonts.MessageBoxFont.Style);

                this.lblMessage.ForeColor = Color.FromArgb(0, 51, 153);
                lblMessage2.ForeColor = Color.FromArgb(0, 51, 153);
                lblTotalMain.ForeColor=Color.FromArgb(0, 51, 153);
                this.placeHolderMinSize.Visible = false;
                

                if (!String.IsNullOrEmpty(title))
                    this.Text = title;

                if (!String.IsNullOrEmpty(message))
                    lblMessage.Text = message;
                else
                    this.lblMessage.Text = " ";
                if (!String.IsNullOrEmpty(message2))
                    lblMessage2.Text = message2;
                else lblMessage2.Text = pResMan.getString("Progress_EmptySuboperation"); // pentru conversii de unitati si de alea nu dau mesaj
                if (mTempFrm == null)
                {
                    DrxUiTemporaryForm frmTemp = new DrxUiTemporaryForm();
                    this.mTempFrm = frmTemp;
                    frmTemp.Text = "Temporary Form";
                    frmTemp.HelpButton = false;
                    System.Drawing.Size newSz = new System.Drawing.Size(1, 1);
                    frmTemp.Size = newSz;
                    frmTemp.FormBorderStyle = FormBorderStyle.None;
                    frmTemp.MaximizeBox = false;
                    frmTemp.MinimizeBox = false;
                    frmTemp.StartPosition= FormStartPosition.Manual;
                    System.Drawing.Point loc = new System.Drawing.Point(-100, -100);
                    frmTemp.Location=loc;
                    frmTemp.ShowInTaskbar = false;
                }
                DateTime saved = DateTime.Now;
                this.oldTime = saved;
            }

        }

        /// <summary>
        /// Hides the secondary progress bar and message and shrinks the dialog accordingly.
        /// </summary>
        private void hideSecondaryProgress()
        {
            //redimensionez
            int heightField = ClientSize.Height-placeHolderMinSize.Location.Y;//Step Placeholder este ultIMUL in ordine, deci pozitionarea sa va da lungimea totala a casutelor care apar acum
            // placeHolderMinSize is the last control in the layout. Everything from its top edge
            // to the bottom of the client area is cut off, which removes the area reserved for it.
            Height = Height - heightField;
            prgBar2.Visible = false;
            lblMessage2.Visible = false;
        }

        /// <summary>
        /// Processing not handled interface messages between the work and the user interface
        /// </summary>
        private void forceRedraw()
        {
            DateTime crt = DateTime.Now;
            TimeSpan passed = crt - this.oldTime;
            // The one-second throttle keeps the cost of a modal loop out of every single step.
            if (passed.TotalSeconds >= 1)
            {
                // Showing a modal form runs a message loop, which lets pending paint and input
                // messages be handled while the work runs on the UI thread. This is limited to at
                // most once per second. mTempFrm is created only in initialize when a resource
                // manager exists.
                mTempFrm.ShowDialog();
                DateTime saved = DateTime.Now;
                oldTime = saved;
            }
        }

        /// <summary>
        /// Defines the action to be performed by the <see cref="DrxUiProgressTaskDialog.mAlgorithm"/> object
        /// which is bound to this dialog.
        /// </summary>
        /// <returns>A <see cref="ResultStatus"/> representing the status of the algorithm.</returns>
        private ResultStatus runAlgorithm()
        {
            DrxAlgorithm algo = mAlgorithm;
            if (algo == null)
                return ResultStatus.kFail;

            // The result of init is not checked. A Canceled run returns before end is called, so
            // end only runs after a run that was not cancelled.
            algo.init();
            if (mAlgorithm.run() == ResultStatus.kTransactionAborted)
                return ResultStatus.kTransactionAborted;
            return mAlgorithm.end();
        }

        #region AUTOGENERATED CODE:: DO NOT TOUCH!!!

        /// <summary>
        /// Encapsulate event for <see cref="DrxUiProgressTaskDialog.mStartCalculation"/>
        /// </summary>
        public EventHandler StartCalculation
        {
            get { return mStartCalculation; }
            set { mStartCalculation = value; }
        }

        /// <summary>
        /// Required method for Designer support -- do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrxUiProgressTaskDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblTotalMain = new System.Windows.Forms.Label();
            this.prgBar2 = new System.Windows.Forms.ProgressBar();
            this.lblMessage2 = new System.Windows.Forms.Label();
            this.prgBar = new System.Windows.Forms.ProgressBar();
            this.lblMessage = new System.Windows.Forms.Label();
            this.placeHolderMinSize = new System.Windows.Forms.GroupBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.lblTotalMain);
            this.panel1.Controls.Add(this.prgBar2);
            this.panel1.Controls.Add(this.lblMessage2);
            this.panel1.Controls.Add(this.prgBar);
            this.panel1.Controls.Add(this.lblMessage);
            this.panel1.Controls.Add(this.placeHolderMinSize);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lblTotalMain
            // 
            resources.ApplyResources(this.lblTotalMain, "lblTotalMain");
            this.lblTotalMain.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblTotalMain.Name = "lblTotalMain";
            // 
            // prgBar2
            // 
            resources.ApplyResources(this.prgBar2, "prgBar2");
            this.prgBar2.MarqueeAnimationSpeed = 1000;
            this.prgBar2.Name = "prgBar2";
            this.prgBar2.Step = 1;
            this.prgBar2.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // lblMessage2
            // 
            resources.ApplyResources(this.lblMessage2, "lblMessage2");
            this.lblMessage2.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblMessage2.Name = "lblMessage2";
            // 
            // prgBar
            // 
            resources.ApplyResources(this.prgBar, "prgBar");
            this.prgBar.Name = "prgBar";
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblMessage.Name = "lblMessage";
            // 
            // placeHolderMinSize
            // 
            resources.ApplyResources(this.placeHolderMinSize, "placeHolderMinSize");
            this.placeHolderMinSize.Name = "placeHolderMinSize";
            this.placeHolderMinSize.TabStop = false;
            // 
            // DrxUiProgressTaskDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DrxUiProgressTaskDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.DrxUiProgressTaskDialog_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DrxUiProgressTaskDialog_FormClosed);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Registers the dialog as the current progress dialog, runs the bound algorithm or the
        /// calculation handler, then completes the progress bar and closes the dialog.
        /// </summary>
        private void DrxUiProgressTaskDialog_Shown(object sender, EventArgs e)
        {
            // The dialog must be registered before the work starts, because the algorithms look it
            // up through DrxUiManager on every step.
            DrxUiManager.instance().setCurrentProgressDialog(this, mbUpdateFromUIOnly);
            // The work below runs synchronously on the UI thread inside the Shown event. The short
            // sleep and the label reassignment give the dialog a chance to paint once before it
            // starts.
            System.Threading.Thread.Sleep(100);
            lblMessage.Text = lblMessage.Text + "";//trigger redraw;
            try
            {
                if (mAlgorithm != null)
                    runAlgorithm();
                else mStartCalculation(sender, e);
                // After the work the main bar is filled and kept visible for half a second, then
                // the dialog closes itself.
                completeProgressBar(true);
                this.prgBar.Refresh();
                System.Threading.Thread.Sleep(500);
            }
            finally
            {
                closeDialog();
            }
        }

        /// <summary>
        /// Set the dialog as nullptr upon closing.
        /// </summary>
        private void DrxUiProgressTaskDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This also runs when the form is closed by means other than closeDialog, so the
            // manager never keeps a closed dialog as current.
            DrxUiManager.instance().setCurrentProgressDialog(null, true);
        }

        #endregion

        #region Standardized Dispose implementation

        /// <summary>
        /// Perform needed cleanup before memory is reclaimed
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    //Dispose(true) logic goes here
                    releaseComponents();
                }
                finally
                {
                    // The base form cleanup runs in finally, so it still happens if disposing the
                    // components throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // We are in corrupted state, follow MSDN suggestions and do not release managed resources.
                base.Dispose(false);
            }
        }

        #endregion

    }
}
