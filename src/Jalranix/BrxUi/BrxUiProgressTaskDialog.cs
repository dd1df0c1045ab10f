/*
 * A modal progress window that runs a long task on the UI thread as soon as it is shown, then
 * closes itself. When shown, it registers itself with BrxUiManager and runs either the
 * BrxAlgorithm it was given or the StartCalculation handler. The task reports progress back
 * through refreshData, performStep and the secondary-bar methods, which paint the controls
 * directly because the message loop is blocked while the task runs. The forceRedraw calls in those
 * methods go through a shared oldTime timestamp, so a full-form repaint happens at most once a
 * second. Closing unregisters the dialog from the manager.
 */
using System;
using System.Windows.Forms;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Constructors without message2 also hide the second bar and its label. The bUpdateFromUIOnly
    /// flag only matters when no algorithm is given.
    /// </summary>
    public class BrxUiProgressTaskDialog : System.Windows.Forms.Form
    {
        protected System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblMessage;
        protected System.Windows.Forms.ProgressBar prgBar;
        public System.Windows.Forms.ProgressBar prgBar2;
        protected System.Windows.Forms.Label lblMessage2;
        private System.Windows.Forms.Label lblTotalMain;
        private System.Windows.Forms.GroupBox placeHolderMinSize;
        private System.ComponentModel.Container components;

        /// <summary>
        /// When this is null, StartCalculation must be set before the dialog is shown, since the
        /// Shown handler then invokes it directly.
        /// </summary>
        public BrxAlgorithm mAlgorithm;
        EventHandler mStartCalculation;
        /// <summary>
        /// Passed to BrxUiManager.setCurrentProgressDialog when the dialog is shown.
        /// </summary>
        private Boolean mbUpdateFromUIOnly;
        /// <summary>
        /// Time of the last full repaint from forceRedraw. It stays at its default when initialize
        /// finds no resource manager, so in that case the first forceRedraw repaints at once.
        /// </summary>
        private DateTime oldTime;

        public BrxUiProgressTaskDialog(string title, string message, string message2, BrxAlgorithm algorithm)
        {
            initialize(title, message, message2);
            mAlgorithm = algorithm;
            mbUpdateFromUIOnly = false;
        }

        public BrxUiProgressTaskDialog(string title, string message, string message2, bool bUpdateFromUIOnly)
        {
            initialize(title, message, message2);
            mAlgorithm = null;
            mbUpdateFromUIOnly = bUpdateFromUIOnly;
        }

        public BrxUiProgressTaskDialog(string title, string message, BrxAlgorithm algorithm)
        {
            initialize(title, message, "");
            mAlgorithm = algorithm;
            mbUpdateFromUIOnly = false;
            hideSecondaryProgress();
        }

        public BrxUiProgressTaskDialog(string title, string message, bool bUpdateFromUIOnly)
        {
            initialize(title, message, "");
            mAlgorithm = null;
            mbUpdateFromUIOnly = bUpdateFromUIOnly;
            hideSecondaryProgress();
        }

        #region UI Methods

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        /// <summary>
        /// Unregisters the dialog and fills the main bar before closing. Closing also raises
        /// FormClosed, which calls setCurrentProgressDialog again with true.
        /// </summary>
        public virtual bool closeDialog()
        {
            BrxUiManager.instance().setCurrentProgressDialog(null, false);
            prgBar.Value = prgBar.Maximum;
            this.Close();
            return true;
        }

        public bool performStep()
        {
            lblMessage.Refresh();
            prgBar.PerformStep();

            // re setting the secondary bar fixes display bugs
            prgBar2.Refresh();

            forceRedraw();

            return true;
        }

        /// <summary>
        /// Null or empty title and msg keep the current texts. Value is assigned after Minimum and
        /// Maximum, so WinForms checks position against the new range and throws
        /// ArgumentOutOfRangeException if position lies outside minVal..maxVal.
        /// </summary>
        public bool refreshData(string title, string msg, int minVal, int maxVal, int position)
        {
            if (!string.IsNullOrEmpty(title))
            {
                this.Text = title;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                lblMessage.Text = msg;
            }
            else
            {
                lblMessage.Text = lblMessage.Text;
            }

            prgBar.Step = 1;
            prgBar.Minimum = minVal;
            prgBar.Maximum = maxVal;
            prgBar.Value = position;

            lblMessage.Refresh();
            prgBar.Refresh();

            lblTotalMain.Refresh();

            return true;
        }

        public int getPosition()
        {
            return prgBar.Value;
        }

        public int getMaxValue()
        {
            return prgBar.Maximum;
        }
        
        /// <summary>
        /// Returns false and leaves the bar untouched when the UI resource manager is unavailable.
        /// An empty msg shows the "Progress_EmptySuboperation" resource text instead.
        /// </summary>
        public virtual bool refreshSecondaryData(string msg, int minVal, int maxVal, int position)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBaseUi);
            if (resourceManager == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                lblMessage2.Text = msg;
            }
            else
            {
                lblMessage2.Text = resourceManager.getString("Progress_EmptySuboperation");
            }

            prgBar2.Step = 1;
            prgBar2.Minimum = minVal;
            prgBar2.Maximum = maxVal;
            prgBar2.Value = position;

            lblMessage2.Refresh();
            prgBar2.Refresh();

            return true;
        }

        public void setDebugText(string msg)
        {
        }

        /// <summary>
        /// With bPercent, position is scaled to the bar's range; for example, with Maximum 200 and
        /// position 25, the value becomes (int)(200 * 25 / 100.0) = 50. Exactly 100 percent, or a
        /// raw position at or above Maximum, calls completeProgressBar instead of setting Value.
        /// </summary>
        public void setSecondaryPosition(int position, bool bPercent)
        {
            if (bPercent)
            {
                if (position == 100)
                {
                    completeProgressBar(false);
                }
                else
                {
                    prgBar2.Value = (int)(prgBar2.Maximum * position / 100.0);
                }
            }
            else
            {
                if (position >= prgBar2.Maximum)
                {
                    completeProgressBar(false);
                }
                else
                {
                    prgBar2.Value = position;
                }
            }

            prgBar2.Refresh();

            forceRedraw();
        }

        /// <summary>
        /// Resets the chosen bar to the range 0..1 and sets it full. The bar keeps that range until
        /// refreshData or refreshSecondaryData sets a new one, so later percent positions scale
        /// against Maximum 1.
        /// </summary>
        public void completeProgressBar(bool bPrimaryProgressBar)
        {
            ProgressBar bar;
            if (bPrimaryProgressBar)
            {
                bar = prgBar;
            }
            else
            {
                bar = prgBar2;
            }
            if (bar != null)
            {
                bar.Minimum = 0;
                bar.Maximum = 1;
                bar.Value = 1;
            }
        }

        public int getSecondaryPosition()
        {
            return prgBar2.Value;
        }

        /// <summary>
        /// Gives the bar's width in pixels, not its value range, and gives 0 when the bar does not
        /// exist.
        /// </summary>
        public int getSecondaryProgressBarLength()
        {
            if (prgBar2 == null)
            {
                return 0;
            }
            return prgBar2.Size.Width;
        }

        /// <summary>
        /// The value is set to Maximum and then restored before stepping. The net change is one
        /// Step, and PerformStep caps the value at Maximum.
        /// </summary>
        public bool performSecondaryStep()
        {
            int value = prgBar2.Value;

            lblMessage2.Refresh();

            prgBar2.Value = prgBar2.Maximum;
            prgBar2.Value = value;
            prgBar2.PerformStep();

            prgBar2.Refresh();

            forceRedraw();
            return true;
        }

        /// <summary>
        /// InitializeComponent must run first, since the code after it sets up the controls it
        /// creates. A missing resource manager leaves the designer fonts, colours and texts in
        /// place, and leaves the placeholder visible.
        /// </summary>
        protected virtual void initialize(string title, string message, string message2)
        {
            InitializeComponent();

            BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBaseUi);
            // Fonts, colours and texts are set up only when the UI
            // resource manager is available.
            if (rm != null)
            {


                this.Font = System.Drawing.SystemFonts.MessageBoxFont;
                // The main message uses a larger size than the secondary and total labels, in the
                // system message-box font family.
                lblMessage.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.Name, 12.5F, System.Drawing.SystemFonts.MessageBoxFont.Style);
                lblMessage2.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.Name, 10F, System.Drawing.SystemFonts.MessageBoxFont.Style);
                lblTotalMain.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.Name, 10F, System.Drawing.SystemFonts.MessageBoxFont.Style);


                
                System.Drawing.Color HotTrackColor = System.Drawing.Color.FromArgb(0, 51, 153);
                lblMessage.ForeColor = HotTrackColor;
                lblMessage2.ForeColor = System.Drawing.Color.FromArgb(0, 51, 153);
                lblTotalMain.ForeColor = System.Drawing.Color.FromArgb(0, 51, 153);

                
                placeHolderMinSize.Visible = false;


                //set the title
                if (!string.IsNullOrEmpty(title))
                {
                    this.Text = title;
                }

                //set the message
                if (!string.IsNullOrEmpty(message))
                {
                    lblMessage.Text = message;
                }
                else
                {
                    // A single space, not an empty string, is used for a missing main message.
                    lblMessage.Text = " ";
                }

                //set the message2
                if (!string.IsNullOrEmpty(message2))
                {
                    lblMessage2.Text = message2;
                }
                else
                {
                    lblMessage2.Text = rm.getString("Progress_EmptySuboperation");
                }

                DateTime currTime = DateTime.Now;
                oldTime = currTime;
            }
        }

        /// <summary>
        /// The placeholder's top edge marks where the compact layout ends. The form shrinks by the
        /// client area below it; for example, a client height of 180 with the placeholder at Y 120
        /// makes the form 60 pixels shorter.
        /// </summary>
        protected virtual void hideSecondaryProgress()
        {
            int deltaY = this.ClientSize.Height - placeHolderMinSize.Location.Y;

            this.Height = this.Height - deltaY;

            prgBar2.Visible = false;
            lblMessage2.Visible = false;
        }

        protected void forceRedraw()
        {
            TimeSpan diff = DateTime.Now - oldTime;
            // Redraws are throttled to at most one per second. oldTime is reset after each one, so
            // a caller stepping every few milliseconds pays for the repaint only about
            // once a second.
            if (diff.TotalSeconds >= 1.0)
            {
                // The dialog paints itself at once while the task keeps the UI thread busy (a
                // nested modal loop of a temporary form, closed when shown, hung where it was not
                // shown).
                Refresh();

                DateTime currTime = DateTime.Now;
                oldTime = currTime;
            }
        }

        /// <summary>
        /// Sets the main bar's Maximum from the algorithm's step count after init and before run,
        /// so each step from run advances the bar by one. An aborted run returns without calling
        /// end. In every other case, the result of end is returned. The Shown handler does not use
        /// this return value.
        /// </summary>
        protected BrxEnums.ResultStatus runAlgorithm()
        {
            if (mAlgorithm == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }
            mAlgorithm.init();
            prgBar.Maximum = mAlgorithm.getStepNumber();
            prgBar.Step = 1;

            if (mAlgorithm.run() == BrxEnums.ResultStatus.kTransactionAborted)
            {
                return BrxEnums.ResultStatus.kTransactionAborted;
            }

            return mAlgorithm.end();
        }

        #region C# Event Handler Members

        /// <summary>
        /// Gets or sets the StartCalculate EventHandler.
        /// </summary>
        public EventHandler StartCalculation
        {
            get
            {
                return mStartCalculation;
            }
            set
            {
                mStartCalculation = value;
            }
        }

        #endregion

        #endregion // UI Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// The layout, positions and texts come from the form's resources through ApplyResources.
        /// With no control box, the user cannot close the dialog; only closeDialog ends it. The
        /// Shown and FormClosed handlers wired here start the task and unregister the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiProgressTaskDialog));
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
            // BrxUiProgressTaskDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrxUiProgressTaskDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.BrxUiProgressTaskDialog_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BrxUiProgressTaskDialog_FormClosed);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The task runs synchronously inside this handler, so the dialog stays open only for the
        /// duration of the work. The finally block closes the dialog even if the task throws, and
        /// the exception still propagates out of the handler.
        /// </summary>
        private void BrxUiProgressTaskDialog_Shown(object sender, EventArgs e)
        {
            BrxUiManager.instance().setCurrentProgressDialog(this, mbUpdateFromUIOnly);

            //wait a moment to allow the operation to show the new progress option before starting.
            System.Threading.Thread.Sleep(100);

            lblMessage.Text = lblMessage.Text;

            try
            {
                if (mAlgorithm != null)
                {
                    runAlgorithm();
                }
                else
                {
                    mStartCalculation(sender, e);
                }

                // Reached only when the task returns without throwing. The main bar is filled and
                // repainted before the half-second pause.
                completeProgressBar(true);
                prgBar.Refresh();

                //wait a moment to ensure the operation completes, before hiding the bar
                System.Threading.Thread.Sleep(500);
            }
            finally
            {
                closeDialog();
            }
        }

        /// <summary>
        /// Runs after every close, including the one started by closeDialog, so the manager's
        /// current dialog is cleared on each path.
        /// </summary>
        private void BrxUiProgressTaskDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            BrxUiManager.instance().setCurrentProgressDialog(null, true);
        }

        #endregion // Event Handling
    } // class BrxUiProgressTaskDialog
} // namespace Jalranix.BrxUi
