/*
 * A modal WinForms progress dialog with a primary bar and an optional secondary bar. When it is
 * shown, it registers itself with RrxUiManager as the current progress dialog. It then runs either
 * the supplied RrxAlgorithm or the StartCalculation handler directly from the Shown handler, fills
 * the primary bar, and closes itself. While that work runs, callers move the bars through the
 * refresh, step and position methods, each of which repaints its controls explicitly. forceRedraw
 * shows a tiny off-screen form modally at most once per second.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
    public class RrxUiProgressTaskDialog : Form
   {
		#region Class Data Members
      protected Panel panel1;
	  private Label lblMessage;
      public ProgressBar prgBar;
      public ProgressBar prgBar2;
      protected Label lblMessage2;
      private Label lblTotalMain;
      /// <summary>
      /// Hidden group box whose top edge marks where hideSecondaryProgress cuts the form off.
      /// </summary>
      private GroupBox placeHolderMinSize;
      private System.ComponentModel.Container components = null;
      #endregion

		/// <summary>
		/// Shown runs this algorithm instead of StartCalculation, and RrxUiManager receives false
		/// as the update-from-UI flag.
		/// </summary>
		public RrxUiProgressTaskDialog(string title, string message, string message2, RrxAlgorithm algorithm) : base()
		{
         this.initialize(title, message, message2);
			this.mAlgorithm = algorithm;
			this.mbUpdateFromUIOnly = false;
		}

		/// <summary>
		/// With no algorithm, StartCalculation must be assigned before the dialog is shown, because
		/// Shown invokes it without a null check.
		/// </summary>
		public RrxUiProgressTaskDialog(string title, string message, string message2, bool bUpdateFromUIOnly) : base()
		{
         this.initialize(title, message, message2);
			this.mAlgorithm = null;
			this.mbUpdateFromUIOnly = bUpdateFromUIOnly;
		}

		public RrxUiProgressTaskDialog(string title, string message, RrxAlgorithm algorithm) : base()
		{
         this.initialize(title, message, "");
			this.mAlgorithm = algorithm;
			this.mbUpdateFromUIOnly = false;
         // This must follow initialize, since it measures the controls built there and shrinks the
         // form to hide the secondary row.
         this.hideSecondaryProgress();
		}

		public RrxUiProgressTaskDialog(string title, string message, bool bUpdateFromUIOnly) : base()
		{
         this.initialize(title, message, "");
			this.mAlgorithm = null;
			this.mbUpdateFromUIOnly = bUpdateFromUIOnly;
         this.hideSecondaryProgress();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
		{
         if (disposing)
         {
            // base.Dispose sits in finally so the form is still released if disposing the
            // component container throws.
            try
            {
               if (this.components != null)
               {
                  this.components.Dispose();
               }
            }
            finally
            {
               base.Dispose(disposing);
            }
         }
         else
         {
            base.Dispose(disposing);
         }
		}

		public virtual bool closeDialog()
		{
			// Deregisters with false here; FormClosed then deregisters again with true.
			RrxUiManager.instance().setCurrentProgressDialog(null, false);

			this.prgBar.Value = this.prgBar.Maximum;
			this.Close();

			return true;
		}

      public bool performStep()
      {
         // Refresh repaints at once rather than waiting for queued paint messages, so the update
         // appears while the UI thread is busy with the work started from Shown.
         this.lblMessage.Refresh();
         this.prgBar.PerformStep();
         this.prgBar.Refresh();
         this.lblTotalMain.Refresh();
         this.prgBar2.Refresh();

         return true;
      }

      /// <summary>
      /// A null or empty title or message keeps the current text. Minimum and Maximum are set
      /// before Value, and position must lie in minVal..maxVal or ProgressBar throws. For example,
      /// (0, 50, 10) shows the bar 20% full.
      /// </summary>
      public bool refreshData(String title, String msg, int minVal, int maxVal, int position)
      {
         if (!String.IsNullOrEmpty(title))
         {
            this.Text = title;
         }

         if (!String.IsNullOrEmpty(msg))
         {
            this.lblMessage.Text = msg;
         }
         else 
         {
            this.lblMessage.Text = this.lblMessage.Text;
         }

         // A step of one makes each performStep call advance by one unit of the given range.
         this.prgBar.Step = 1;

         this.prgBar.Minimum = minVal;
         this.prgBar.Maximum = maxVal;
         this.prgBar.Value = position;
         this.lblMessage.Refresh();
         this.prgBar.Refresh();
         this.lblTotalMain.Text = this.lblTotalMain.Text;
         this.lblTotalMain.Refresh();

         return true;
      }

      public int getPosition()
      {
         return this.prgBar.Value;
      }

      /// <summary>
      /// A null or empty message becomes a single space. The primary row is repainted as well, so
      /// it stays current while only the secondary bar changes.
      /// </summary>
      public virtual bool refreshSecondaryData(String msg, int minVal, int maxVal, int position)
      {
         if (!String.IsNullOrEmpty(msg))
         {
            this.lblMessage2.Text = msg;
         }
         else
         {
            this.lblMessage2.Text = " ";
         }

         this.prgBar2.Step = 1;

         this.prgBar2.Minimum = minVal;
         this.prgBar2.Maximum = maxVal;
         this.prgBar2.Value = position;
         this.lblMessage2.Refresh();
         this.prgBar2.Refresh();

         this.lblMessage.Refresh();
         this.prgBar.Refresh();
         this.lblTotalMain.Refresh();

         return true;
      }

      public void setDebugText(String msg)
      {
      }

      public void setSecondaryPosition(int position, bool bPercent)
      {
         // In percent mode the value scales to the bar's range: with Maximum 200 and position 25,
         // 200*25/100.0 gives 50.
         if (bPercent == true)
         {
            if (position == 100)
            {
               //this function would set the value to the maximum, and the system
               //would start showing the marquee progress instead
               //which is what we really do not want to happen. 
               //see WO 2321137
               this.completeProgressBar(false);
            }
            else
            {
               this.prgBar2.Value = (int)(this.prgBar2.Maximum*position/(double)100);
            }
         }
         else
         {
            // In absolute mode, any position at or past Maximum finishes the bar through
            // completeProgressBar instead of being assigned.
            if (position >= this.prgBar2.Maximum)
            {
               this.completeProgressBar(false);
            }
            else
            {
               this.prgBar2.Value = position;
            }
         }
      
         this.prgBar2.Refresh();

         this.lblTotalMain.Refresh();

         this.forceRedraw();
      }

      /// <summary>
      /// Collapses the range to 0..1 with value 1, so the bar shows full whatever its earlier
      /// range. Afterwards getProcent reports 100 for the primary bar, and getSecondaryPosition
      /// returns 1. Minimum is set first so the new Maximum of 1 is never below it.
      /// </summary>
      public void completeProgressBar(bool bPrimaryProgressBar)
      {
         ProgressBar oBar;

         if (bPrimaryProgressBar == true)
         {
            oBar = this.prgBar;
         }
         else
         {
            oBar = this.prgBar2;
         }
         
         if (oBar != null)
         {
            oBar.Minimum = 0;
            oBar.Maximum = 1;
            oBar.Value = 1;
         }
      }

      public int getSecondaryPosition()
      {
         return this.prgBar2.Value;
      }

      /// <summary>
      /// Pixel width of the secondary bar, or 0 when it does not exist.
      /// </summary>
      public int getSecondaryProgressBarLength()
      {
         if (this.prgBar2 != null)
         {
            return this.prgBar2.Size.Width;
         }
         return 0;
      }

      public bool performSecondaryStep()
      {
         // The value is pushed to Maximum and then restored before stepping. The net change is one
         // Step, which PerformStep caps at Maximum.
         int nCurValue = this.prgBar2.Value;

         this.lblMessage2.Refresh();

         this.prgBar2.Value = this.prgBar2.Maximum;
         this.prgBar2.Value = nCurValue;
         this.prgBar2.PerformStep();
         this.prgBar2.Refresh();
         this.lblTotalMain.Refresh();
         this.forceRedraw();
         
         return true;
      }

      /// <summary>
      /// Truncated percentage of the primary bar within its range. With Minimum 10, Maximum 60 and
      /// Value 35, the result is 25/50.0, which gives 50.
      /// </summary>
      public int getProcent()
      {
         int nMin = this.prgBar.Minimum;
         int nMax = this.prgBar.Maximum;
         nMax = nMax - nMin;
         int nNewMax = this.prgBar.Value - nMin;
         double dPr = nNewMax / (double) (nMax);

         return (int)(dPr*100);
      }

      /// <summary>
      /// Layout and texts come from the resource file; this method also wires the Shown and
      /// FormClosed handlers that drive the dialog's life cycle.
      /// </summary>
      private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager (typeof(RrxUiProgressTaskDialog));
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
			resources.ApplyResources (this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.Add (this.lblTotalMain);
			this.panel1.Controls.Add (this.prgBar2);
			this.panel1.Controls.Add (this.lblMessage2);
			this.panel1.Controls.Add (this.prgBar);
			this.panel1.Controls.Add (this.lblMessage);
			this.panel1.Controls.Add (this.placeHolderMinSize);
			this.panel1.Name = "panel1";
			// 
			// lblTotalMain
			// 
			resources.ApplyResources (this.lblTotalMain, "lblTotalMain");
			this.lblTotalMain.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblTotalMain.Name = "lblTotalMain";
			// 
			// prgBar2
			// 
			resources.ApplyResources (this.prgBar2, "prgBar2");
			this.prgBar2.MarqueeAnimationSpeed = 1000;
			this.prgBar2.Name = "prgBar2";
			this.prgBar2.Step = 1;
			this.prgBar2.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			// 
			// lblMessage2
			// 
			resources.ApplyResources (this.lblMessage2, "lblMessage2");
			this.lblMessage2.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblMessage2.Name = "lblMessage2";
			// 
			// prgBar
			// 
			resources.ApplyResources (this.prgBar, "prgBar");
			this.prgBar.Name = "prgBar";
			// 
			// lblMessage
			// 
			resources.ApplyResources (this.lblMessage, "lblMessage");
			this.lblMessage.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblMessage.Name = "lblMessage";
			// 
			// placeHolderMinSize
			// 
			resources.ApplyResources (this.placeHolderMinSize, "placeHolderMinSize");
			this.placeHolderMinSize.Name = "placeHolderMinSize";
			this.placeHolderMinSize.TabStop = false;
			// 
			// RrxUiProgressTaskDialog
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add (this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RrxUiProgressTaskDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler (this.RrxUiProgressTaskDialog_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler (this.RrxUiProgressTaskDialog_FormClosed);
			this.panel1.ResumeLayout (false);
			this.ResumeLayout (false);

		}

      /// <summary>
      /// Null when the dialog was built with the bool constructors.
      /// </summary>
      public RrxAlgorithm mAlgorithm;
      private EventHandler mStartCalculation = null;
      private bool mbUpdateFromUIOnly;
      private RrxUiTemporaryForm mTempFrm = null;
      /// <summary>
      /// Time of the last forceRedraw pump; initialize sets it, so the first pump happens at least
      /// one second after construction.
      /// </summary>
      private DateTime oldTime;

		/// <summary>
		/// Virtual and called from the constructors, so an override runs before a derived class's
		/// constructor body.
		/// </summary>
		protected virtual void initialize(string title, string message, string message2)
		{
        
         this.InitializeComponent();

         // Fonts and colours are set after InitializeComponent, so they replace the values loaded
         // from resources.
         this.Font = SystemFonts.MessageBoxFont;
         this.lblMessage.Font = new Font(SystemFonts.MessageBoxFont.Name, 12.5f, SystemFonts.MessageBoxFont.Style);
         this.lblMessage2.Font = new Font(SystemFonts.MessageBoxFont.Name, 10, SystemFonts.MessageBoxFont.Style);
         this.lblTotalMain.Font = new Font(SystemFonts.MessageBoxFont.Name, 10, SystemFonts.MessageBoxFont.Style);

         this.lblMessage.ForeColor = System.Drawing.Color.FromArgb(0x0, 0x33, 0x99);
         this.lblMessage2.ForeColor = System.Drawing.Color.FromArgb(0x0, 0x33, 0x99);
         this.lblTotalMain.ForeColor = System.Drawing.Color.FromArgb( 0x0, 0x33, 0x99 );
         this.placeHolderMinSize.Visible = false;

         if (!String.IsNullOrEmpty(title))
         {
            this.Text = title;
         }

         if (!String.IsNullOrEmpty(message))
         {
            this.lblMessage.Text = message;
         }
         else
         {
            this.lblMessage.Text = " ";
         }

         if (!String.IsNullOrEmpty(message2))
         {
            this.lblMessage2.Text = message2;
         }
         else
         {
            this.lblMessage2.Text = " ";
         }

         // The helper form is 1x1 and borderless, sits at (-100,-100) off screen and is kept out
         // of the taskbar.
         if (mTempFrm == null)
         {
            //create an invisible form:
            mTempFrm = new RrxUiTemporaryForm();

            mTempFrm.Text = "Temporary Form";
            mTempFrm.HelpButton = false;
            mTempFrm.Size = new System.Drawing.Size(1,1);
            mTempFrm.FormBorderStyle = FormBorderStyle.None;
            mTempFrm.MaximizeBox = false;
            mTempFrm.MinimizeBox = false;
            mTempFrm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            mTempFrm.Location = new Point(-100, -100);
            mTempFrm.ShowInTaskbar = false;
         }

         DateTime curTime = System.DateTime.Now;
         this.oldTime = curTime;
		}

      /// <summary>
      /// Removes everything below the placeholder's top. For example, with a client height of 200
      /// and a placeholder at Y 140, the form shrinks by 60. Subtracting the client-area difference
      /// from Height leaves the border size unchanged.
      /// </summary>
      protected virtual void hideSecondaryProgress()
      {
         int nDifference;
         Size innerSize;

         
         innerSize = this.ClientSize;

         Point loc = this.placeHolderMinSize.Location;
         nDifference = innerSize.Height - loc.Y;

        
         this.Height = this.Height - nDifference;

         this.prgBar2.Visible = false;
         this.lblMessage2.Visible = false;
      }

	   /// <summary>
	   /// ShowDialog runs a modal message loop and returns only when the helper form closes.
	   /// oldTime is reset afterwards, so the one-second interval counts from the end of the
	   /// previous pump.
	   /// </summary>
	   protected void forceRedraw()
		{
			TimeSpan diffTime;
         diffTime = System.DateTime.Now - this.oldTime;
         if (diffTime.TotalSeconds >= 1)
			{
            mTempFrm.ShowDialog();
				DateTime curTime = System.DateTime.Now;
				this.oldTime = curTime;
			}
		}

      public EventHandler StartCalculation
		{
			get
			{
				return this.mStartCalculation;
			}
			set
			{
				this.mStartCalculation = value;
			}
		}

		private void RrxUiProgressTaskDialog_Shown(System.Object sender, System.EventArgs e)
		{
         RrxUiManager.instance().setCurrentProgressDialog(this, this.mbUpdateFromUIOnly);
        
         // Mouse capture is held for the whole run and released in finally.
         this.Capture = true;

         System.Threading.Thread.Sleep(100);
        
         this.lblMessage.Text = this.lblMessage.Text;
         this.lblTotalMain.Text = this.lblTotalMain.Text;
         this.lblTotalMain.Refresh();

         // The work runs inside this handler. The finally block releases capture and closes the
         // dialog even if the work throws, and the exception still leaves the handler.
         try
         {
			if (this.mAlgorithm != null)
			{
				RrxAlgorithm.run( mAlgorithm );
			}
			else
			{
				this.mStartCalculation ( sender, e );
			}

         // Fills the primary bar and waits half a second before closing, so the full bar stays
         // visible briefly.
         this.completeProgressBar(true);
         
         this.prgBar.Refresh();
         this.lblTotalMain.Refresh();
        
         System.Threading.Thread.Sleep(500);
         }
         finally
         {
         this.Capture = false;
         
         this.closeDialog();
         }
      }

      private void RrxUiProgressTaskDialog_FormClosed(object sender, FormClosedEventArgs e)
      {
         // Runs on every close, including the one started by closeDialog, and clears the manager's
         // current dialog with true.
         RrxUiManager.instance().setCurrentProgressDialog(null, true);
      }
   }
}
